// Stand-in for the engine's component base: written from the game's calls. A component belongs to one
// GameObject; its name, tag, lookups and messages forward to that object.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        /// <summary>
        /// Components can be made with new here; Unity makes them only through AddComponent.
        /// </summary>
        public Component() { }

        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject != null ? gameObject.transform : null; } }

        public override string name
        {
            get { return gameObject != null ? gameObject.name : base.name; }
            set { if (gameObject != null) gameObject.name = value; else base.name = value; }
        }

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        public Component GetComponent(string type) { return gameObject.GetComponent(type); }

        public Component GetComponentInChildren(Type t) { return gameObject.GetComponentInChildren(t); }

        public Component[] GetComponentsInChildren(Type t) { return gameObject.GetComponentsInChildren(t); }

        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            gameObject.SendMessage(methodName, value, options);
        }

        public Animation animation { get { return gameObject.animation; } }

        public AudioSource audio { get { return gameObject.audio; } }

        public Camera camera { get { return gameObject.camera; } }

        public Collider collider { get { return gameObject.collider; } }

        public Renderer renderer { get { return gameObject.renderer; } }

        public Rigidbody rigidbody { get { return gameObject.rigidbody; } }

        public GUIText guiText { get { return gameObject.guiText; } }
    }
}
