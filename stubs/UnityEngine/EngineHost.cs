// Stand-in for the engine's player loop: the host-only entry point (the game never calls it). It keeps
// the live GameObjects in creation order and runs frames: level loads, FixedUpdate steps, Start (once,
// before a script's first Update), Update, coroutines, Invoke calls, LateUpdate, end-of-frame
// coroutines, then the deferred Destroy calls. Message methods are found by name on the game class
// (any visibility, the most derived declaration); exceptions from game code are logged and kept in
// Errors, and the frame goes on. Time only moves when frames run, so runs are reproducible.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static int loading;            // > 0 while a scene is built: Awake/OnEnable wait

        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
        static readonly List<PendingLoad> pendingLoads = new List<PendingLoad>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<string> levelNames = new List<string>();
        static readonly Dictionary<Type, int> executionOrder = new Dictionary<Type, int>();
        static bool inEndOfFrame;
        static double fixedAccum;

        sealed class InvokeEntry { public MonoBehaviour target; public string name; public double due; }
        sealed class PendingLoad { public string name; public bool additive; public AsyncOperation op; }

        // Exceptions thrown by game code inside messages, coroutines and Invoke calls (also logged).
        public static readonly List<Exception> Errors = new List<Exception>();

        // ---------------------------------------------------------------- host API

        // Runs n frames of dt seconds of real time each (game time advances by dt * Time.timeScale,
        // or 1/Time.captureFramerate when that is set).
        public static void RunFrames(int n, float dt = 1f / 30f)
        {
            for (int i = 0; i < n; i++) RunFrame(dt);
        }

        // Ends every object (OnDisable/OnDestroy), then clears time, input, screen, layers,
        // resources, scenes, paths, the random sequence, the audio listener, the render globals and
        // Errors back to their start values.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            pendingLoads.Clear();
            scenes.Clear();
            levelNames.Clear();
            executionOrder.Clear();
            loading = 0;
            batch = 0;
            pendingMain.Clear();
            inEndOfFrame = false;
            fixedAccum = 0;
            Resources.assets.Clear();
            LayerMask.ResetNames();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Application.Reset();
            AudioListener.volume = 1f;
            AudioListener.pause = false;
            RenderTexture.active = null;
            GUI.color = Color.white;
            RenderSettings.ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
            Random.seed = 0;
            Errors.Clear();
        }

        // Registers the builder run by Application.LoadLevel*(name). Objects it creates get
        // Awake/OnEnable only after it returns, in creation order. Level indices follow registration.
        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
            if (!levelNames.Contains(name)) levelNames.Add(name);
        }

        // Runs build like a scene builder (messages held back until it returns), without a level load.
        public static void Build(Action build)
        {
            loading++;
            try { build(); }
            catch (Exception e) { Report(e); }
            finally { loading--; }
            AwakePending();
        }

        // What Resources.Load(path) returns. A GameObject registered here is taken out of the scene
        // (it becomes a prefab), like CreatePrefab.
        public static void RegisterResource(string path, Object asset)
        {
            Resources.assets[path] = asset;
            GameObject go = asset as GameObject;
            if (go != null && !go.isPrefab && go.transform.parent == null)
            {
                bool was = go.activeInScene;
                go.isPrefab = true;
                ActiveChanged(go, was);
            }
        }

        // A root GameObject outside the scene: its hierarchy (children parented to it) gets no
        // messages, is not found or updated, and is cloned by Object.Instantiate into the scene.
        public static GameObject CreatePrefab(string name)
        {
            GameObject go = new GameObject(name);
            go.isPrefab = true;
            return go;
        }

        public static void SetLayer(string name, int index) { LayerMask.SetName(name, index); }

        public static void SetMousePosition(Vector3 position) { Input.mouse = position; }

        public static void SetMouseButton(int button, bool down) { Set(Input.buttons, button, down); }

        public static void SetKey(KeyCode key, bool down) { Set(Input.keys, (int)key, down); }

        public static void SetTouches(params Touch[] touches) { Input.touchList = touches ?? new Touch[0]; }

        public static void SetAxis(string axisName, float value) { Input.axes[axisName] = value; }

        public static void SetScreen(int width, int height, float dpi = 160f)
        {
            Screen.w = width;
            Screen.h = height;
            Screen.d = dpi;
        }

        public static void SetDataPath(string path) { Application.dataPath = path; }

        public static void SetPersistentDataPath(string path) { Application.persistentDataPath = path; }

        // Sends OnApplicationPause(paused) / OnApplicationQuit() to every awake script in the scene.
        public static void ApplicationPause(bool paused) { Broadcast("OnApplicationPause", true, paused); }

        public static void ApplicationQuit() { Broadcast("OnApplicationQuit", false, null); }

        // The project's script execution order: scripts of a type with a lower order run their
        // FixedUpdate, Update and LateUpdate before the others (default 0, then creation order).
        public static void SetExecutionOrder(Type type, int order) { executionOrder[type] = order; }

        static void Set(HashSet<int> set, int key, bool down)
        {
            if (down) set.Add(key); else set.Remove(key);
        }

        // ---------------------------------------------------------------- frame loop

        static void RunFrame(float dt)
        {
            Time.BeginFrame(dt);
            Input.BeginFrame();
            ProcessLevelLoads();

            fixedAccum += Time.deltaTime;
            while (Time.fixedDelta > 0f && fixedAccum >= Time.fixedDelta)
            {
                fixedAccum -= Time.fixedDelta;
                Time.inFixed = true;
                try { ForEachScript(true, "FixedUpdate"); }
                finally { Time.inFixed = false; }
            }

            // Start follows the script execution order too.
            IEnumerable<MonoBehaviour> starting = objects.ToArray().SelectMany(Scripts);
            if (executionOrder.Count > 0)
                starting = starting.OrderBy(mb => { int order; return executionOrder.TryGetValue(mb.GetType(), out order) ? order : 0; }).ToArray();
            foreach (MonoBehaviour mb in starting)
                if (mb.awoken && !mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInScene)
                {
                    mb.started = true;
                    CallMessage(mb, "Start");
                }
            ForEachScript(true, "Update");
            ResumeCoroutines(false);
            FireInvokes();
            ForEachScript(true, "LateUpdate");
            RenderMessages();
            ResumeCoroutines(true);
            ProcessDestroys();
        }

        // Nothing is drawn, but each enabled camera's scripts get the messages of its render, lowest
        // depth first (screen fades run in OnPostRender).
        static void RenderMessages()
        {
            Camera[] cameras = Camera.allCameras;
            Array.Sort(cameras, (a, b) => a.depth.CompareTo(b.depth));
            foreach (Camera cam in cameras)
            {
                if (!cam || !cam.enabled) continue;
                foreach (string message in new[] { "OnPreCull", "OnPreRender", "OnPostRender" })
                    foreach (MonoBehaviour mb in Scripts(cam.gameObject))
                        if (mb.awoken && mb.enabled && !mb.destroyed && cam && cam.gameObject.activeInScene)
                            CallMessage(mb, message);
            }
        }

        // Calls the message on every (started, if asked) enabled script of every active object.
        static void ForEachScript(bool startedOnly, string message)
        {
            IEnumerable<MonoBehaviour> scripts = objects.ToArray().SelectMany(Scripts);
            if (executionOrder.Count > 0)
                scripts = scripts.OrderBy(mb => { int order; return executionOrder.TryGetValue(mb.GetType(), out order) ? order : 0; }).ToArray();
            foreach (MonoBehaviour mb in scripts)
                if (mb.awoken && (mb.started || !startedOnly) && mb.enabled && !mb.destroyed && mb.gameObject.activeInScene)
                    CallMessage(mb, message);
        }

        static void Broadcast(string message, bool hasArg, object arg)
        {
            foreach (GameObject go in objects.ToArray())
                foreach (MonoBehaviour mb in Scripts(go))
                    if (mb.awoken && !mb.destroyed && go.activeInScene)
                        InvokeMethod(mb, message, hasArg, arg);
        }

        static MonoBehaviour[] Scripts(GameObject go)
        {
            return go.components.OfType<MonoBehaviour>().ToArray();
        }

        // ---------------------------------------------------------------- messages

        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        // The methods of that name declared by the most derived class below MonoBehaviour.
        static MethodInfo[] FindMethods(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!methodCache.TryGetValue(type, out byName)) methodCache[type] = byName = new Dictionary<string, MethodInfo[]>();
            MethodInfo[] found;
            if (byName.TryGetValue(name, out found)) return found;
            found = new MethodInfo[0];
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                MethodInfo[] ms = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1).ToArray();
                if (ms.Length > 0) { found = ms; break; }
            }
            byName[name] = found;
            return found;
        }

        internal static void CallMessage(MonoBehaviour mb, string name) { InvokeMethod(mb, name, false, null); }

        // Calls name on mb: with the argument if a one-parameter overload exists (and one is given),
        // else with none. A returned IEnumerator is started as a coroutine. False if not declared.
        internal static bool InvokeMethod(MonoBehaviour mb, string name, bool hasArg, object arg)
        {
            object result;
            if (!TryInvoke(mb, name, hasArg, arg, out result)) return false;
            IEnumerator routine = result as IEnumerator;
            if (routine != null && !mb.destroyed) StartCoroutine(mb, routine, null);
            return true;
        }

        static bool TryInvoke(MonoBehaviour mb, string name, bool hasArg, object arg, out object result)
        {
            result = null;
            MethodInfo[] ms = FindMethods(mb.GetType(), name);
            MethodInfo pick = null;
            if (hasArg)
                pick = ms.FirstOrDefault(m => m.GetParameters().Length == 1 && Accepts(m.GetParameters()[0].ParameterType, arg));
            if (pick == null) pick = ms.FirstOrDefault(m => m.GetParameters().Length == 0);
            if (pick == null) return false;
            try { result = pick.Invoke(mb, pick.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
            catch (Exception e) { Report(e); }
            return true;
        }

        static bool Accepts(Type p, object arg)
        {
            return arg == null ? !p.IsValueType || Nullable.GetUnderlyingType(p) != null : p.IsInstanceOfType(arg);
        }

        // The IEnumerator returned by the method name (with value when it takes one), or null.
        internal static IEnumerator InvokeForCoroutine(MonoBehaviour mb, string name, object value)
        {
            object result;
            TryInvoke(mb, name, value != null, value, out result);
            return result as IEnumerator;
        }

        internal static void SendMessage(GameObject go, string name, object value, bool hasArg, SendMessageOptions options)
        {
            bool received = false;
            foreach (MonoBehaviour mb in Scripts(go))
                if (!mb.destroyed && InvokeMethod(mb, name, hasArg, value)) received = true;
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        internal static void Report(Exception e)
        {
            Errors.Add(e);
            Debug.LogError(e.ToString());
        }

        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        // A component class by name: the engine's first, then any loaded assembly's (game classes).
        internal static Type FindType(string name, bool logMissing = true)
        {
            Type t;
            if (!typeCache.TryGetValue(name, out t))
            {
                t = typeof(Object).Assembly.GetType("UnityEngine." + name);
                if (t == null)
                    foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        Type[] types;
                        try { types = a.GetTypes(); }
                        catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                        t = types.FirstOrDefault(x => (x.Name == name || x.FullName == name) && typeof(Component).IsAssignableFrom(x));
                        if (t != null) break;
                    }
                if (t != null) typeCache[name] = t;
            }
            if (t == null && logMissing) Debug.LogError("Can't find a component class named " + name);
            return t;
        }

        // ---------------------------------------------------------------- activation

        static int batch;                       // > 0 while a hierarchy or a scene wakes: Main waits
        static readonly List<MonoBehaviour> pendingMain = new List<MonoBehaviour>();

        // Awake (once) and OnEnable for a script on an active object, then Main (the UnityScript
        // top-level code), which waits until every script woken with it is awake. Held back while a
        // scene is built.
        internal static void AwakeComponent(MonoBehaviour mb)
        {
            if (mb == null || loading > 0 || mb.awoken || mb.destroyed) return;
            mb.awoken = true;
            CallMessage(mb, "Awake");
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInScene) CallMessage(mb, "OnEnable");
            pendingMain.Add(mb);
            if (batch == 0) RunPendingMain();
        }

        static void RunPendingMain()
        {
            while (pendingMain.Count > 0)
            {
                MonoBehaviour mb = pendingMain[0];
                pendingMain.RemoveAt(0);
                if (!mb.destroyed) CallMessage(mb, "Main");
            }
        }

        // After a change that may have switched go's hierarchy on or off in the scene.
        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInScene;
            if (!was && now) ActivateTree(go);
            else if (was && !now) DeactivateTree(go, true);
        }

        internal static void ActivateTree(GameObject go)
        {
            batch++;
            try { ActivateNode(go); }
            finally { batch--; }
            if (batch == 0) RunPendingMain();
        }

        static void ActivateNode(GameObject go)
        {
            if (loading > 0 || go.destroyed || !go.activeSelf) return;
            foreach (MonoBehaviour mb in Scripts(go))
            {
                if (mb.destroyed || !go.activeInScene) continue;
                if (!mb.awoken) AwakeComponent(mb);
                else if (mb.enabled) CallMessage(mb, "OnEnable");
            }
            foreach (Transform child in go.transform.children.ToArray())
                ActivateNode(child.gameObject);
        }

        // go was active (its own flag may just have been cleared); children switched off before stay quiet.
        static void DeactivateTree(GameObject go, bool top)
        {
            if (go.destroyed || (!top && !go.activeSelf)) return;
            foreach (MonoBehaviour mb in Scripts(go))
            {
                StopCoroutines(mb, null);
                if (mb.awoken && mb.enabled && !mb.destroyed) CallMessage(mb, "OnDisable");
            }
            foreach (Transform child in go.transform.children.ToArray())
                DeactivateTree(child.gameObject, false);
        }

        // Wakes every script not yet awake on an active object, in creation order.
        static void AwakePending()
        {
            batch++;
            try
            {
                foreach (GameObject go in objects.ToArray())
                    foreach (MonoBehaviour mb in Scripts(go))
                        if (!mb.awoken && !mb.destroyed && go.activeInScene) AwakeComponent(mb);
            }
            finally { batch--; }
            if (batch == 0) RunPendingMain();
        }

        // ---------------------------------------------------------------- destroy

        internal static void QueueDestroy(Object obj, float t)
        {
            destroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.timeD + t));
        }

        static void ProcessDestroys()
        {
            KeyValuePair<Object, double>[] due = destroyQueue.Where(e => e.Value <= Time.timeD).ToArray();
            destroyQueue.RemoveAll(e => e.Value <= Time.timeD);
            foreach (KeyValuePair<Object, double> e in due) DestroyNow(e.Key);
            objects.RemoveAll(go => go.destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed || obj.dying) return;
            GameObject go = obj as GameObject;
            Component c = obj as Component;
            if (go != null)
            {
                DestroyMessages(go, go.activeInScene);
                Transform parent = go.transform.parent;
                if (parent != null) parent.children.Remove(go.transform);
                MarkDestroyed(go);
            }
            else if (c is Transform)
                Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject instead.");
            else if (c != null)
            {
                c.dying = true;
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) EndScript(mb, c.gameObject.activeInScene);
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void DestroyMessages(GameObject go, bool active)
        {
            go.dying = true;
            foreach (MonoBehaviour mb in Scripts(go)) EndScript(mb, active);
            foreach (Transform child in go.transform.children.ToArray())
                if (!child.gameObject.dying) DestroyMessages(child.gameObject, active && child.gameObject.activeSelf);
        }

        // OnDisable (if it was on) and OnDestroy (if it was ever awake); its coroutines and Invokes end.
        static void EndScript(MonoBehaviour mb, bool active)
        {
            if (mb.destroyed) return;
            StopCoroutines(mb, null);
            invokes.RemoveAll(e => ReferenceEquals(e.target, mb));
            if (mb.awoken && active && mb.enabled) CallMessage(mb, "OnDisable");
            if (mb.awoken) CallMessage(mb, "OnDestroy");
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) StopCoroutines(mb, null);
            }
            foreach (Transform child in go.transform.children) MarkDestroyed(child.gameObject);
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (owner.destroyed || !owner.gameObject.activeInScene)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(co);
            Run(co);
            return co;
        }

        // Steps co until it waits for something (or ends).
        static void Run(Coroutine co)
        {
            while (!co.done)
            {
                if (co.owner.destroyed || !co.owner.gameObject.activeInScene) { Stop(co); return; }
                bool more;
                try { more = co.routine.MoveNext(); }
                catch (Exception e) { Report(e); more = false; }
                if (co.done) return;
                if (!more) { Finish(co); return; }
                if (SetWait(co, co.routine.Current)) return;
            }
        }

        // Records what co waits for; false when it can go on at once (a finished coroutine).
        static bool SetWait(Coroutine co, object y)
        {
            co.child = null;
            co.poll = null;
            co.resumeFrame = Time.frameCount + 1;
            if (y is WaitForSeconds)
            {
                co.wait = Coroutine.Wait.Time;
                co.resumeTime = Time.timeD + ((WaitForSeconds)y).seconds;
            }
            else if (y is WaitForEndOfFrame)
            {
                co.wait = Coroutine.Wait.EndOfFrame;
                co.resumeFrame = inEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
            }
            else if (y is Coroutine || y is IEnumerator)
            {
                Coroutine child = y as Coroutine;
                if (child == null)
                {
                    child = new Coroutine { owner = co.owner, routine = (IEnumerator)y, nestedIn = co };
                    coroutines.Add(child);
                    Run(child);
                }
                if (child.done) return false;
                co.wait = Coroutine.Wait.Child;
                co.child = child;
                child.waiters.Add(co);
            }
            else if (y != null && IsDoneProperty(y.GetType()) != null)
            {
                co.wait = Coroutine.Wait.Poll;
                co.poll = y;
            }
            else co.wait = Coroutine.Wait.Frame;
            return true;
        }

        static readonly Dictionary<Type, PropertyInfo> isDoneCache = new Dictionary<Type, PropertyInfo>();

        // A public bool isDone (AsyncOperation, downloads).
        static PropertyInfo IsDoneProperty(Type t)
        {
            PropertyInfo p;
            if (!isDoneCache.TryGetValue(t, out p))
            {
                p = t.GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
                if (p != null && p.PropertyType != typeof(bool)) p = null;
                isDoneCache[t] = p;
            }
            return p;
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            Coroutine[] waiters = co.waiters.ToArray();
            co.waiters.Clear();
            foreach (Coroutine w in waiters)
                if (!w.done && w.wait == Coroutine.Wait.Child && w.child == co) Run(w);
        }

        // Ends co and the coroutines it runs nested (its waiters go on at the next frame's resume).
        static void Stop(Coroutine co)
        {
            if (co.done) return;
            co.done = true;
            foreach (Coroutine n in coroutines.ToArray())
                if (n.nestedIn == co) Stop(n);
        }

        // Stops mb's coroutines: all of them (name null), or those started by that name.
        internal static void StopCoroutines(MonoBehaviour mb, string methodName)
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (ReferenceEquals(co.owner, mb) && !co.done && (methodName == null || co.methodName == methodName))
                    Stop(co);
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            inEndOfFrame = endOfFrame;
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                bool due;
                if (endOfFrame) due = co.wait == Coroutine.Wait.EndOfFrame && co.resumeFrame <= Time.frameCount;
                else
                    switch (co.wait)
                    {
                        case Coroutine.Wait.Frame: due = co.resumeFrame <= Time.frameCount; break;
                        case Coroutine.Wait.Time: due = co.resumeFrame <= Time.frameCount && Time.timeD >= co.resumeTime; break;
                        case Coroutine.Wait.Child: due = co.child.done; break;
                        case Coroutine.Wait.Poll: due = (bool)IsDoneProperty(co.poll.GetType()).GetValue(co.poll); break;
                        default: due = false; break;
                    }
                if (due) Run(co);
            }
            coroutines.RemoveAll(c => c.done);
            inEndOfFrame = false;
        }

        // ---------------------------------------------------------------- Invoke

        internal static void AddInvoke(MonoBehaviour mb, string name, float time)
        {
            invokes.Add(new InvokeEntry { target = mb, name = name, due = Time.timeD + time });
        }

        internal static void CancelInvoke(MonoBehaviour mb, string name)
        {
            invokes.RemoveAll(e => ReferenceEquals(e.target, mb) && (name == null || e.name == name));
        }

        static void FireInvokes()
        {
            foreach (InvokeEntry e in invokes.Where(x => x.due <= Time.timeD).OrderBy(x => x.due).ToArray())
            {
                if (!invokes.Remove(e) || e.target.destroyed) continue;
                if (!InvokeMethod(e.target, e.name, false, null))
                    Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.name + " couldn't be called.");
            }
        }

        // ---------------------------------------------------------------- levels

        internal static AsyncOperation QueueLoad(string name, bool additive)
        {
            PendingLoad load = new PendingLoad { name = name, additive = additive, op = new AsyncOperation() };
            pendingLoads.Add(load);
            return load.op;
        }

        // At the start of a frame: a full load ends every object not kept with DontDestroyOnLoad;
        // the level's builder (if any) runs; new objects wake; OnLevelWasLoaded goes to everyone.
        // Loads asked before the last full load of the same frame are dropped (their operations
        // still report done).
        static void ProcessLevelLoads()
        {
            int last = pendingLoads.FindLastIndex(l => !l.additive);
            for (int i = 0; i < last; i++) pendingLoads[i].op.isDone = true;
            if (last > 0) pendingLoads.RemoveRange(0, last);
            while (pendingLoads.Count > 0)
            {
                PendingLoad load = pendingLoads[0];
                pendingLoads.RemoveAt(0);
                if (!load.additive)
                {
                    foreach (GameObject go in objects.ToArray())
                        if (!go.destroyed && go.transform.parent == null && !go.isPrefab && !go.dontDestroyOnLoad)
                            DestroyNow(go);
                    objects.RemoveAll(go => go.destroyed);
                }
                Action build;
                if (scenes.TryGetValue(load.name, out build)) Build(build);
                if (!levelNames.Contains(load.name)) levelNames.Add(load.name);
                load.op.isDone = true;
                if (load.additive) continue;
                int level = levelNames.IndexOf(load.name);
                Application.loadedLevelName = load.name;
                Application.loadedLevel = level;
                Broadcast("OnLevelWasLoaded", true, level);
            }
        }
    }
}
