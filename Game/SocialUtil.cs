using UnityEngine;

/**
 * SocialUtil
 * 
 * This class must be attached to a GameObject & destroys itself
 * after posting. Each instance can only be used to post once.
 */
public class SocialUtil : MonoBehaviour {
    /// <summary>
    /// COUNT is the number of services, not a service; keep it last.
    /// </summary>
    public enum Service {
        TWITTER,
        FACEBOOK,
        SINA_WEIBO,
        COUNT
    }
    public enum State {
        NONE,
        INITIALIZING,
        READY,
        FAILED,
        DESTROYED
    }

    // Public vars
    public State twitterState;
    public State facebookState;
    public State sinaWeiboState;
    public string facebookAppID = "1234567890"; // use developers.facebook.com to create FB app ID

    /// <summary>
    /// Always false, so callers should treat social posting as unavailable on every platform.
    /// </summary>
    public static bool SocialUtilAvailable() {
        return false;
    }

    void Start() {
        Initialize();
    }

    public void Initialize() {
    }

    void OnDestroy() {
    }

    /// <summary>
    /// Re-initializes only from NONE or DESTROYED, so repeated calls while INITIALIZING or READY do
    /// nothing.
    /// </summary>
    void InitTwitter() {
        switch (twitterState) {
            case State.NONE:
            case State.DESTROYED:
                DoInitializeTwitter();
                break;
            default:
                // initializing or ready => no need to do anything
                break;
        }
    }

    void DoInitializeTwitter() {
    }

    void InitSinaWeibo() {
        switch (sinaWeiboState) {
            case State.NONE:
            case State.DESTROYED:
                DoInitializeSinaWeibo();
                break;
            default:
                // initializing or ready => no need to do anything
                break;
        }
    }

    void DoInitializeSinaWeibo() {
    }

    void InitFacebook() {
        switch (facebookState) {
            case State.NONE:
            case State.DESTROYED:
                DoInitializeFacebook();
                break;
            default:
                // initializing or ready => no need to do anything
                break;
        }
    }

    void DoInitializeFacebook() {
    }

    public void Post(Service service, string initText) {
        // Destroying this component makes each instance single-use; the service and text are
        // ignored and nothing is sent.
        Destroy(this);
    }
}
