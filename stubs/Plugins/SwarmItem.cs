// Stand-in for the third-party object pool's item base class: written from the game's calls.
// An item lives in a SwarmItemManager: ActivateItem takes it out (Recycle runs), RequestKill/Kill put it
// back (Clear runs, the object is deactivated). _lifeSpanLeft > 0 counts down in FrameUpdate and kills the
// item when it runs out. The message and lifecycle methods the game's items override are virtual here.
using System;
using UnityEngine;

public class SwarmItem : MonoBehaviour
{
    public enum STATE
    {
        NO_STATE,       // not handed out by a pool (an object the game instantiated or placed itself)
        ACTIVE,         // handed out by its manager
        KILL_REQUESTED, // still active; its manager returns it at the end of its next update
        INACTIVE        // back in its manager's pool
    }

    [NonSerialized]
    public SwarmItemManager _swarmItemManager;

    // Seconds left before the item is killed; 0 or less means no limit.
    [NonSerialized]
    public float _lifeSpanLeft;

    [NonSerialized]
    internal int _prefabIndex = -1;

    [NonSerialized]
    STATE m_State = STATE.NO_STATE;

    public STATE State
    {
        get { return m_State; }
        set { m_State = value; }
    }

    // Engine messages: nothing to do at this level; the game's items override them.
    public virtual void Awake() { }
    public virtual void Start() { }
    public virtual void Update() { }
    public virtual void LateUpdate() { }
    public virtual void OnDestroy() { }
    public virtual void OnCollisionEnter(Collision collision) { }
    public virtual void OnCollisionStay(Collision collision) { }

    // Lifecycle hooks. The game calls InitOnce and ReInit itself; the pool calls Recycle when it hands
    // the item out and Clear when it takes it back.
    public virtual void InitOnce() { }
    public virtual void ReInit() { }
    public virtual void Recycle() { }
    public virtual void Clear() { }

    // Called by the manager once per frame while the item is active.
    public virtual void FrameUpdate()
    {
        if (_lifeSpanLeft > 0f)
        {
            _lifeSpanLeft -= Time.deltaTime;
            if (_lifeSpanLeft <= 0f)
            {
                _lifeSpanLeft = 0f;
                RequestKill();
            }
        }
    }

    public virtual void FrameLateUpdate() { }

    // True once the item is back in its pool (or was never handed out and got killed).
    public bool IsInactive()
    {
        return m_State == STATE.INACTIVE || !gameObject.activeSelf;
    }

    // Returns the item to its pool at the end of its manager's update. An item outside any pool has
    // nobody to do that later, so it is killed at once.
    public void RequestKill()
    {
        if (_swarmItemManager == null)
        {
            Kill();
            return;
        }
        if (m_State == STATE.ACTIVE)
            m_State = STATE.KILL_REQUESTED;
    }

    // Kills the item after delay seconds (at once when delay is 0 or less).
    public void RequestKill(float delay)
    {
        if (delay <= 0f)
            RequestKill();
        else
            _lifeSpanLeft = delay;
    }

    // Returns the item to its pool now: Clear runs and the object is deactivated. An item outside any
    // pool is cleared and deactivated.
    public void Kill()
    {
        if (m_State == STATE.INACTIVE)
            return;
        if (_swarmItemManager != null)
        {
            _swarmItemManager.ReturnItem(this);
            return;
        }
        _lifeSpanLeft = 0f;
        Clear();
        if (gameObject != null)
            gameObject.SetActive(false);
    }
}
