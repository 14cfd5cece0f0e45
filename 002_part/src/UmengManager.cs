using UnityEngine;
using Umeng;

public class UmengManager : MonoBehaviour {

	public static UmengManager instance;
	private bool isPause = true;

	void Awake()
	{
		instance= this;
		DontDestroyOnLoad(transform.gameObject);
		Analytics.onResume (Analytics.AppKey, Analytics.ChannelId);
	}

	void OnApplicationPause()
	{
		// Calls alternate: the first pauses the session Awake resumed, the next resumes it.
		if (isPause) {
			Analytics.onPause ();
		} else {
			Analytics.onResume (Analytics.AppKey, Analytics.ChannelId);
		}
		isPause = !isPause;
	}

	public void OnAppQuit()
	{
		Analytics.onKillProcess ();
	}

	
}
