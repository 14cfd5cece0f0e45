// Stand-in for the engine's Behaviour and script base class: written from the game's calls. The
// message methods (Awake, Start, Update, ...) are not declared here: EngineHost finds them by name on
// the game class. Coroutines and Invoke calls are run by EngineHost's frame loop.
using System.Collections;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        bool m_enabled = true;

        // Switching a script on or off sends OnEnable/OnDisable once it is awake on an active object.
        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb != null && mb.awoken && !destroyed && gameObject.activeInScene)
                    EngineHost.CallMessage(mb, value ? "OnEnable" : "OnDisable");
            }
        }

        internal void SetEnabledRaw(bool value) { m_enabled = value; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public MonoBehaviour() { }

        public void Invoke(string methodName, float time)
        {
            EngineHost.AddInvoke(this, methodName, time);
        }

        public void CancelInvoke(string methodName)
        {
            EngineHost.CancelInvoke(this, methodName);
        }

        public void CancelInvoke()
        {
            EngineHost.CancelInvoke(this, null);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineHost.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine_Auto(IEnumerator routine)
        {
            return EngineHost.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        // Started by name: only these can be stopped with StopCoroutine(name).
        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator routine = EngineHost.InvokeForCoroutine(this, methodName, value);
            if (routine == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return EngineHost.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            EngineHost.StopCoroutines(this, methodName);
        }

        public void StopAllCoroutines()
        {
            EngineHost.StopCoroutines(this, null);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
