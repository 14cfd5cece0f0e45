/*
 * Android implementation of the shared plugin queries: music playback always reports false, and
 * the Chinese-script check calls a Java static method only when running on Android.
 */
using UnityEngine;

public class UtilPlugin_Android : IUtilPlugin
{
	public UtilPlugin_Android ()
	{

	}
	
	bool IsDevice()
	{
		//device only
		if (Application.platform != RuntimePlatform.Android)
			return false;
		
		return true;
	}

	public override bool IsMusicPlaying () {
		return false;
	}
	
	public override bool IsTraditionalChinese () {
		if (!IsDevice())
			return false;
		
		using (AndroidJavaClass jc = new AndroidJavaClass("com.torrivia.androidutil.CheckChineseType")) 
		{
			return jc.CallStatic<bool>("IsChineseTraditional");
		}
	}
}
