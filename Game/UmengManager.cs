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

	void OnApplicationPause(bool pauseStatus)
	{
		// Acts only when the status changes: a pause stops the session Awake resumed, the next resume starts it again.
		if (pauseStatus != isPause) {
			return;
		}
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
