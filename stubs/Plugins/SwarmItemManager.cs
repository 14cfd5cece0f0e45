// Stand-in for the third-party object pool's manager: written from the game's calls.
// One pool per entry of itemPrefabs. ActivateItem(i) reuses an inactive item of prefab i or instantiates
// the prefab; items go back with SwarmItem.RequestKill/Kill. The game drives FrameUpdate/FrameLateUpdate
// itself; they update the active items and return those whose kill was requested. Counts, IsFull,
// AvailableItems, GetFirstActiveItem and ForAllActiveItems see exactly the active items.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SwarmItemManager : MonoBehaviour
{
    [Serializable]
    public class PrefabItem
    {
        public GameObject prefab;
        // Most items of this prefab active at once; 0 or less means no limit.
        public int maxItemCount;
        // Seconds an item of this prefab lives once activated; 0 or less means until killed.
        public float lifeSpan;
    }

    public PrefabItem[] itemPrefabs = new PrefabItem[0];

    // Active items of every prefab, in activation order; inactive items per prefab.
    [NonSerialized]
    List<SwarmItem> m_Active;
    [NonSerialized]
    List<SwarmItem>[] m_Inactive;

    // Engine messages: the game drives the manager explicitly; its subclasses override these.
    public virtual void Awake() { }
    public virtual void Start() { }
    public virtual void Update() { }
    public virtual void LateUpdate() { }
    public virtual void OnDestroy() { }

    public virtual void Initialize()
    {
        Initialize(0);
    }

    // Sets the pools up (keeping the items they already hold) and preallocates count items per prefab.
    public void Initialize(int count)
    {
        EnsurePools();
        if (count > 0)
            PreAllocate(count);
    }

    // Makes sure each prefab has at least count items (active or not), instantiating the missing ones
    // inactive.
    public void PreAllocate(int count)
    {
        EnsurePools();
        for (int i = 0; i < m_Inactive.Length; i++)
        {
            int have = CountActive(i) + m_Inactive[i].Count;
            for (; have < count; have++)
            {
                SwarmItem item = CreateItem(i);
                if (item == null)
                    break;
                item.State = SwarmItem.STATE.INACTIVE;
                item.gameObject.SetActive(false);
                m_Inactive[i].Add(item);
            }
        }
    }

    public virtual SwarmItem ActivateItem(int prefabIndex)
    {
        EnsurePools();
        if (prefabIndex < 0 || prefabIndex >= m_Inactive.Length || IsFull(prefabIndex))
            return null;
        List<SwarmItem> pool = m_Inactive[prefabIndex];
        SwarmItem item = null;
        while (item == null && pool.Count > 0)
        {
            item = pool[pool.Count - 1];
            pool.RemoveAt(pool.Count - 1);
        }
        if (item == null)
            item = CreateItem(prefabIndex);
        if (item == null)
            return null;
        PrefabItem data = itemPrefabs[prefabIndex];
        item._lifeSpanLeft = data != null ? data.lifeSpan : 0f;
        item.State = SwarmItem.STATE.ACTIVE;
        m_Active.Add(item);
        item.gameObject.SetActive(true);
        item.Recycle();
        return item;
    }

    // Adopts an object made outside the pool as an active item of prefab prefabIndex.
    public void AddExternalItem(GameObject go, int prefabIndex)
    {
        EnsurePools();
        if (go == null)
            return;
        SwarmItem item = go.GetComponent(typeof(SwarmItem)) as SwarmItem;
        if (item == null)
            return;
        if (item._swarmItemManager != null && item._swarmItemManager != this)
            item._swarmItemManager.Forget(item);
        Forget(item);
        item._swarmItemManager = this;
        item._prefabIndex = prefabIndex;
        item.State = SwarmItem.STATE.ACTIVE;
        m_Active.Add(item);
    }

    public virtual void FrameUpdate()
    {
        EnsurePools();
        foreach (SwarmItem item in m_Active.ToArray())
        {
            if (item != null && item.State == SwarmItem.STATE.ACTIVE && item._swarmItemManager == this)
                item.FrameUpdate();
        }
        KillRequested();
    }

    public virtual void FrameLateUpdate()
    {
        EnsurePools();
        foreach (SwarmItem item in m_Active.ToArray())
        {
            if (item != null && item.State == SwarmItem.STATE.ACTIVE && item._swarmItemManager == this)
                item.FrameLateUpdate();
        }
        KillRequested();
    }

    // Returns every active item to its pool.
    public virtual void Clear()
    {
        EnsurePools();
        foreach (SwarmItem item in m_Active.ToArray())
        {
            if (item != null)
                item.Kill();
        }
        Prune();
    }

    public int GetPrefabCount()
    {
        return itemPrefabs != null ? itemPrefabs.Length : 0;
    }

    public int GetActiveItemCount()
    {
        EnsurePools();
        Prune();
        return m_Active.Count;
    }

    public int GetActiveItemCount(int prefabIndex)
    {
        EnsurePools();
        return CountActive(prefabIndex);
    }

    public SwarmItem GetFirstActiveItem(int prefabIndex)
    {
        EnsurePools();
        Prune();
        foreach (SwarmItem item in m_Active)
        {
            if (item._prefabIndex == prefabIndex)
                return item;
        }
        return null;
    }

    public bool IsFull(int prefabIndex)
    {
        return AvailableItems(prefabIndex) <= 0;
    }

    // How many more items of this prefab can be active at once.
    public int AvailableItems(int prefabIndex)
    {
        EnsurePools();
        if (prefabIndex < 0 || prefabIndex >= itemPrefabs.Length || itemPrefabs[prefabIndex] == null || itemPrefabs[prefabIndex].prefab == null)
            return 0;
        int max = itemPrefabs[prefabIndex].maxItemCount;
        if (max <= 0)
            return int.MaxValue;
        return Math.Max(0, max - CountActive(prefabIndex));
    }

    // Calls callback(item) for every active item; stops at the first that returns true and returns true then.
    public bool ForAllActiveItems(Func<object, bool> callback)
    {
        EnsurePools();
        foreach (SwarmItem item in m_Active.ToArray())
        {
            if (item != null && IsActive(item) && callback(item))
                return true;
        }
        return false;
    }

    // Calls callback(item, data) for every active item of prefab prefabIndex; stops like the form above.
    public bool ForAllActiveItems(Func<object, object, bool> callback, object data, int prefabIndex)
    {
        EnsurePools();
        foreach (SwarmItem item in m_Active.ToArray())
        {
            if (item != null && IsActive(item) && item._prefabIndex == prefabIndex && callback(item, data))
                return true;
        }
        return false;
    }

    // SwarmItem.Kill of one of this manager's items: Clear runs, the object is deactivated and pooled.
    internal void ReturnItem(SwarmItem item)
    {
        EnsurePools();
        m_Active.Remove(item);
        item._lifeSpanLeft = 0f;
        item.State = SwarmItem.STATE.INACTIVE;
        item.Clear();
        if (item != null && item.gameObject != null)
            item.gameObject.SetActive(false);
        int i = item._prefabIndex;
        if (i >= 0 && i < m_Inactive.Length && !m_Inactive[i].Contains(item))
            m_Inactive[i].Add(item);
    }

    void Forget(SwarmItem item)
    {
        if (m_Active == null)
            return;
        m_Active.Remove(item);
        foreach (List<SwarmItem> pool in m_Inactive)
            pool.Remove(item);
    }

    void KillRequested()
    {
        foreach (SwarmItem item in m_Active.ToArray())
        {
            if (item != null && item.State == SwarmItem.STATE.KILL_REQUESTED && item._swarmItemManager == this)
                item.Kill();
        }
        Prune();
    }

    bool IsActive(SwarmItem item)
    {
        return item._swarmItemManager == this
            && (item.State == SwarmItem.STATE.ACTIVE || item.State == SwarmItem.STATE.KILL_REQUESTED);
    }

    int CountActive(int prefabIndex)
    {
        Prune();
        int n = 0;
        foreach (SwarmItem item in m_Active)
        {
            if (item._prefabIndex == prefabIndex)
                n++;
        }
        return n;
    }

    // Drops items whose object was destroyed, or that another manager adopted.
    void Prune()
    {
        m_Active.RemoveAll(item => item == null || !IsActive(item));
        foreach (List<SwarmItem> pool in m_Inactive)
            pool.RemoveAll(item => item == null);
    }

    void EnsurePools()
    {
        if (itemPrefabs == null)
            itemPrefabs = new PrefabItem[0];
        if (m_Active == null)
            m_Active = new List<SwarmItem>();
        if (m_Inactive == null || m_Inactive.Length != itemPrefabs.Length)
        {
            List<SwarmItem>[] pools = new List<SwarmItem>[itemPrefabs.Length];
            for (int i = 0; i < pools.Length; i++)
                pools[i] = (m_Inactive != null && i < m_Inactive.Length) ? m_Inactive[i] : new List<SwarmItem>();
            m_Inactive = pools;
        }
    }

    SwarmItem CreateItem(int prefabIndex)
    {
        PrefabItem data = itemPrefabs[prefabIndex];
        if (data == null || data.prefab == null)
            return null;
        GameObject go = UnityEngine.Object.Instantiate(data.prefab) as GameObject;
        if (go == null)
            return null;
        SwarmItem item = go.GetComponent(typeof(SwarmItem)) as SwarmItem;
        if (item == null)
        {
            Debug.Log("SwarmItemManager: prefab " + prefabIndex + " has no SwarmItem");
            UnityEngine.Object.Destroy(go);
            return null;
        }
        item._swarmItemManager = this;
        item._prefabIndex = prefabIndex;
        return item;
    }
}
