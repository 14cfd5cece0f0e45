using UnityEngine;

public class UtilPlugin
{
		private static IUtilPlugin utilPlugin;

		//Constructor
		static UtilPlugin ()
		{
		#if UNITY_IPHONE
			Debug.Log ("IUtilPlugin not implement yet.");
		#elif UNITY_ANDROID
			utilPlugin = new UtilPlugin_Android ();
			Debug.Log ("********** UtilPlugin initialized **********");
		#else
			Debug.Log ("UtilPlugin can't be initialized, not implement yet.");
		#endif
		}

		public static bool IsMusicPlaying() 
		{
			return utilPlugin != null && utilPlugin.IsMusicPlaying();
		}

		public static bool IsTraditionalChinese() 
		{
			return utilPlugin != null && utilPlugin.IsTraditionalChinese();
		}
}
