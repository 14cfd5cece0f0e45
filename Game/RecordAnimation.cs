/*
 * Replays a stored animation clip on a target object, and in playback mode it hands the object's
 * movement from physics to that clip. Start picks the target (this object by default), adds an
 * Animation component if there is none, and registers the clip under a fixed name. Update then
 * starts playback once the target's rigidbody is non-kinematic. At that moment it notifies an
 * optional listener and makes the body kinematic. Disabling removes any Animation component this
 * script added, then the script itself.
 */
using UnityEngine;

public class RecordAnimation : MonoBehaviour
{
    #region Enum
    public enum RecordMode
    {
        NONE,
        AUTO_RECORD_PHYSICS,
        AUTO_PLAY_PHYSICS,
        COUNT,
        // Other names the tutorial scenes use for the modes above.
        NO_RECORD = NONE,
        RECORD = AUTO_RECORD_PHYSICS,
        PLAYBACK = AUTO_PLAY_PHYSICS,
        /// <summary>
        /// Aliases share their target's value, so PLAYBACK or RECORD_REPLAY also makes
        /// AutoPlayPhysics true.
        /// </summary>
        RECORD_REPLAY = AUTO_PLAY_PHYSICS
    }
    #endregion

    public AnimationClip clip;
    public float sampleTime = (1.0f / 15.0f);
    public bool recordRotation = true;
    public RecordMode recordMode = RecordMode.AUTO_PLAY_PHYSICS;

    public GameObject targetGO, listenerGO;

    private Animation targetAnim;
    /// <summary>
    /// Set only when Start created the Animation component, so OnDisable removes just that one.
    /// </summary>
    private bool addedAnimator;

    private Rigidbody targetBody;

    private bool AutoRecordPhysics() { return recordMode == RecordMode.AUTO_RECORD_PHYSICS; }
    private bool AutoPlayPhysics() { return recordMode == RecordMode.AUTO_PLAY_PHYSICS; }

    public void Init(AnimationClip _clip, GameObject _targetGO, RecordMode _recordMode, GameObject _listenerGO) {
      Init(_clip, _targetGO, _recordMode, _listenerGO, true, (1.0f / 15.0f));
    }

    /// <summary>
    /// Start reads these fields once, so Init must run before Start to affect it.
    /// </summary>
    public void Init(AnimationClip _clip, GameObject _targetGO, RecordMode _recordMode, GameObject _listenerGO, bool _recordRotation, float _sampleTime) {
      clip = _clip;
      targetGO = _targetGO;
      recordMode = _recordMode;
      listenerGO = _listenerGO;
      recordRotation = _recordRotation;
      sampleTime = _sampleTime;
    }

    // Use this for initialization
    void Start ()
    {
        if(targetGO == null)
        {
            targetGO = gameObject;
        }

        targetBody = targetGO.rigidbody;

        // Without a clip there is nothing to play, so the component removes itself.
        if (clip == null)
        {
            Destroy(this);
            return;
        }

        targetAnim = targetGO.animation;
        if (targetAnim == null)
        {
            targetAnim = targetGO.AddComponent<Animation>();
            addedAnimator = true;
        }

        // If Animator is valid
        if (targetAnim != null)
        {
            bool animPresent = false;
            // Scans the existing states so a clip already attached is not added a second time.
            foreach(AnimationState state in targetAnim)
            {
                if(state.clip == clip)
                {
                    animPresent = true;
                    break;
                }
            }

            // If animClip not added yet add it
            if(animPresent == false)
            {
                // PlayRecordedAnim plays by this exact name. AnimatePhysics steps the clip with
                // the physics update.
                targetAnim.AddClip(clip, "RecordedAnim");
                targetAnim.playAutomatically = false;
                targetAnim.animatePhysics = true;
            }
        }
    }

    void PlayRecordedAnim()
    {
        if (listenerGO) {
          listenerGO.SendMessage("OnRecordPlayback");
        }

        targetAnim.Play("RecordedAnim");

        // Make the body kinematic so the physics simulation does not fight the animation
        if (targetBody)
        {
            targetBody.isKinematic = true;
        }
    }

	// Update is called once per frame
	void Update ()
    {
        // PlayRecordedAnim makes the body kinematic, which turns this test false, so playback
        // starts once rather than every frame.
        if(AutoPlayPhysics() && targetAnim && targetBody && !targetBody.isKinematic)
        {
            PlayRecordedAnim();
        }
	}

    void OnDisable()
    {
        if(addedAnimator && targetAnim)
        {
            addedAnimator = false;
            Destroy(targetAnim);
            targetAnim = null;
        }

        // Runs on every disable, so the component cannot simply be re-enabled later.
        Destroy(this);
    }
}
