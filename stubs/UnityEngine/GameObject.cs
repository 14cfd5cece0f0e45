// Stand-in for the engine's GameObject: written from the game's calls. It owns its components (the
// Transform first); AddComponent runs Awake/OnEnable at once on an active object in the scene (Start
// comes before its first Update); Find looks through active objects in creation order. An object under
// a root made with EngineHost.CreatePrefab is an asset: out of the scene, no messages, never found.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Component lookups walk the components list in the order the components were added; the
    /// InChildren forms also search the children depth first. All of them pass over destroyed
    /// components, and the InChildren forms also skip objects that are not active in the hierarchy.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab;
        bool m_active = true;
        readonly Transform m_transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            m_transform = new Transform();
            m_transform.gameObject = this;
            components.Add(m_transform);
            EngineHost.objects.Add(this);
        }

        public Transform transform { get { return m_transform; } }

        public GameObject gameObject { get { return this; } }

        public int layer { get; set; }

        public string tag { get; set; } = "Untagged";

        public bool isStatic { get; set; }

        public bool activeSelf { get { return m_active; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.parent)
                    if (!t.gameObject.m_active) return false;
                return true;
            }
        }

        // Not under a prefab root.
        internal bool inScene { get { return !m_transform.root.gameObject.isPrefab; } }

        internal bool activeInScene { get { return !destroyed && activeInHierarchy && inScene; } }

        public void SetActive(bool value)
        {
            if (m_active == value) return;
            bool was = activeInScene;
            m_active = value;
            EngineHost.ActiveChanged(this, was);
        }

        // Set without messages (used while cloning).
        internal void SetActiveRaw(bool value) { m_active = value; }

        public Component AddComponent(Type componentType)
        {
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObject = this;
            components.Add(c);
            if (activeInScene) EngineHost.AwakeComponent(c as MonoBehaviour);
            return c;
        }

        public Component AddComponent(string className)
        {
            return AddComponent(EngineHost.FindType(className));
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(string type)
        {
            Type t = EngineHost.FindType(type, false);
            if (t != null) return GetComponent(t);
            foreach (Component c in components)
                if (!c.destroyed && c.GetType().Name == type) return c;
            return null;
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> found = new List<Component>();
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
            return ToArray(found, type);
        }

        // This object and its children depth first, skipping inactive objects.
        public Component GetComponentInChildren(Type type)
        {
            if (!activeInHierarchy) return null;
            Component c = GetComponent(type);
            if (c != null) return c;
            foreach (Transform child in m_transform.children)
            {
                c = child.gameObject.GetComponentInChildren(type);
                if (c != null) return c;
            }
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            return (T)(object)GetComponentInChildren(typeof(T));
        }

        public Component[] GetComponentsInChildren(Type type)
        {
            List<Component> found = new List<Component>();
            CollectInChildren(type, found);
            return ToArray(found, type);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return (T[])(object)GetComponentsInChildren(typeof(T));
        }

        void CollectInChildren(Type type, List<Component> found)
        {
            if (!activeInHierarchy) return;
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
            foreach (Transform child in m_transform.children)
                child.gameObject.CollectInChildren(type, found);
        }

        // An array of the requested type (so the game can cast it to e.g. Renderer[]).
        static Component[] ToArray(List<Component> found, Type type)
        {
            Array arr = Array.CreateInstance(typeof(Component).IsAssignableFrom(type) ? type : typeof(Component), found.Count);
            for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
            return (Component[])arr;
        }

        public void SendMessage(string methodName)
        {
            EngineHost.SendMessage(this, methodName, null, false, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            EngineHost.SendMessage(this, methodName, value, true, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            EngineHost.SendMessage(this, methodName, value, true, options);
        }

        // Active objects in the scene, in creation order; "a/b" names a child b of an object a, and a
        // leading '/' asks for a root.
        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            string[] parts = (rooted ? name.Substring(1) : name).Split('/');
            foreach (GameObject go in EngineHost.objects)
            {
                if (!go.activeInScene) continue;
                Transform t = go.m_transform;
                int i = parts.Length - 1;
                for (; i >= 0 && t != null; i--, t = t.parent)
                    if (t.name != parts[i]) break;
                if (i < 0 && (!rooted || t == null)) return go;
            }
            return null;
        }

        public Animation animation { get { return GetComponent(typeof(Animation)) as Animation; } }

        public AudioSource audio { get { return GetComponent(typeof(AudioSource)) as AudioSource; } }

        public Camera camera { get { return GetComponent(typeof(Camera)) as Camera; } }

        public Collider collider { get { return GetComponent(typeof(Collider)) as Collider; } }

        public Renderer renderer { get { return GetComponent(typeof(Renderer)) as Renderer; } }

        public Rigidbody rigidbody { get { return GetComponent(typeof(Rigidbody)) as Rigidbody; } }

        public GUIText guiText { get { return GetComponent(typeof(GUIText)) as GUIText; } }
    }
}
