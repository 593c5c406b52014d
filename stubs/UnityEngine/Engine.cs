// Stand-in for the Unity engine (not rebuilt): the host API and frame loop, Time, Application.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Component> components = new List<Component>();
        internal static List<Component> toStart = new List<Component>();
        internal static List<Object> pendingDestroy = new List<Object>();
        internal static List<Action> pumps = new List<Action>();
        internal static int pendingLevel = -1;
        static bool building;
        static double fixedAcc;
        internal static Dictionary<int, KeyValuePair<string, Action>> levels = new Dictionary<int, KeyValuePair<string, Action>>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static int frameCount;
        // Exceptions thrown by scripts: logged and counted, the loop goes on (as in Unity).
        public static int errors;
        public static event Action<int, string> LevelLoaded;

        public static void RegisterLevel(int index, string name, Action build) { levels[index] = new KeyValuePair<string, Action>(name, build); }

        internal static int LevelIndex(string name)
        {
            foreach (var l in levels) if (l.Value.Key == name) return l.Key;
            return -1;
        }

        public static void LoadLevel(int index)
        {
            if (!levels.ContainsKey(index)) throw new ArgumentException("no level " + index);
            pendingLevel = -1;
            foreach (GameObject g in objects.ToArray())
                if (g.transform.par == null && !g.keep) DestroyNow(g);
            Compact();
            Application.loadedLevel = index;
            Application.loadedLevelName = levels[index].Key;
            building = true;
            try { levels[index].Value(); }
            finally { building = false; }
            foreach (Component c in components.ToArray()) Sync(c);
            if (LevelLoaded != null) LevelLoaded(index, levels[index].Key);
        }

        /// <summary>
        /// Each frame stands for exactly 0.02 s times timeScale, where Unity measures real frame
        /// time. So timeScale 1 runs one FixedUpdate per frame, 0.5 runs one every second frame, 2
        /// runs two per frame, and Run(1) steps 50 frames.
        /// </summary>
        public static void Step()
        {
            frameCount++;
            foreach (Action p in pumps.ToArray()) p();
            StartPending();
            fixedAcc += 0.02 * Time.timeScale;
            while (fixedAcc >= 0.02 - 1e-9)
            {
                fixedAcc -= 0.02;
                Time.deltaTime = Time.fixedDeltaTime;
                Call(1);
                Physics.Simulate(0.02f);
            }
            Time.now += 0.02 * Time.timeScale;
            Time.deltaTime = 0.02f * Time.timeScale;
            StartPending();
            Call(2);
            Call(3);
            // OnGUI runs once per frame here; Unity calls it once per GUI event, so at least for
            // layout and for repaint in each frame.
            Call(4);
            GUI.EndFrame();
            while (pendingDestroy.Count > 0)
            {
                Object[] d = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in d) DestroyNow(o);
            }
            Compact();
            if (pendingLevel >= 0) LoadLevel(pendingLevel);
        }

        public static void Run(float seconds)
        {
            int n = (int)Math.Round(seconds / 0.02);
            for (int i = 0; i < n; i++) Step();
        }

        public static void Reset()
        {
            building = false;
            foreach (GameObject g in objects.ToArray()) if (g.transform.par == null) DestroyNow(g);
            objects.Clear();
            components.Clear();
            toStart.Clear();
            pendingDestroy.Clear();
            pendingLevel = -1;
            fixedAcc = 0;
            frameCount = 0;
            errors = 0;
            Time.now = 0;
            Time.timeScale = 1f;
            Time.deltaTime = 0.02f;
            Application.quitRequested = false;
            Application.loadedLevel = -1;
            Application.loadedLevelName = "";
            Input.SetTouches();
            Input.acceleration = Vector3.zero;
            GUI.EndFrame();
            Gizmos.Clear();
            Physics.ResetState();
        }

        public static void MakePrefab(GameObject g)
        {
            version++;
            g.transform.root.gameObject.prefab = true;
            SyncTree(g);
        }

        public static void DrawGizmos()
        {
            foreach (Component c in ActiveComponents<Component>())
            {
                if (!c.go.live) continue;
                Invoke(c, "OnDrawGizmos", null);
                // Every live object gets OnDrawGizmosSelected as if it were selected; Unity calls
                // it only for selected objects.
                if (c.go.live) Invoke(c, "OnDrawGizmosSelected", null);
            }
        }

        public static void SendToAll(string method, params object[] args)
        {
            foreach (Component c in ActiveComponents<Component>())
                if (c.go.live && !c.destroyed) Invoke(c, method, args);
        }

        // Bumped on every change that can alter which components are live; lists are cached per
        // type until then (callers only read them).
        internal static int version;
        static Dictionary<Type, KeyValuePair<int, object>> live = new Dictionary<Type, KeyValuePair<int, object>>();

        internal static List<T> ActiveComponents<T>()
        {
            KeyValuePair<int, object> e;
            if (live.TryGetValue(typeof(T), out e) && e.Key == version) return (List<T>)e.Value;
            var r = new List<T>();
            foreach (Component c in components)
                if (c is T && !c.destroyed && c.go.live) r.Add((T)(object)c);
            live[typeof(T)] = new KeyValuePair<int, object>(version, r);
            return r;
        }

        static readonly string[] loopNames = { "Start", "FixedUpdate", "Update", "LateUpdate", "OnGUI" };
        static Dictionary<Type, MethodInfo[]> loops = new Dictionary<Type, MethodInfo[]>();

        internal static MethodInfo[] LoopMethods(Type t)
        {
            MethodInfo[] r;
            if (!loops.TryGetValue(t, out r)) loops[t] = r = Array.ConvertAll(loopNames, n => Find(t, n));
            return r;
        }

        static MethodInfo Find(Type type, string name)
        {
            var key = (type, name);
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && !mi.IsGenericMethodDefinition) { m = mi; break; }
            methods[key] = m;
            return m;
        }

        internal static bool Invoke(Component c, string method, object[] args)
        {
            return Call(c, Find(c.GetType(), method), args);
        }

        static bool Call(Component c, MethodInfo m, object[] args)
        {
            if (m == null) return false;
            ParameterInfo[] ps = args == null ? null : m.GetParameters();
            object[] a = null;
            if (ps != null && ps.Length > 0)
            {
                a = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++)
                    a[i] = i < args.Length ? args[i] : null;
            }
            try { m.Invoke(c, a); }
            catch (TargetInvocationException e) { errors++; Debug.LogError(e.InnerException); }
            catch (Exception e) { errors++; Debug.LogError(m.Name + " on " + c + ": " + e.Message); }
            return true;
        }

        static void StartPending()
        {
            Component[] all = toStart.ToArray();
            foreach (Component c in all) if (!c.started && !c.destroyed && c.isEnabled && c.go.live) StartOne(c);
            toStart.RemoveAll(c => c.started || c.destroyed);
        }

        static void StartOne(Component c)
        {
            c.started = true;
            Call(c, c.msgs[0], null);
        }

        static void Call(int phase)
        {
            Component[] all = components.ToArray();
            foreach (Component c in all)
            {
                MethodInfo m = c.msgs[phase];
                if (m == null || c.destroyed || !c.isEnabled || !c.go.live) continue;
                if (!c.started)
                {
                    StartOne(c);
                    if (c.destroyed || !c.isEnabled || !c.go.live) continue;
                }
                Call(c, m, null);
            }
        }

        internal static void Sync(Component c)
        {
            if (building || c.destroyed) return;
            bool live = c.go.live;
            if (live && !c.awoken)
            {
                c.awoken = true;
                Invoke(c, "Awake", null);
                live = !c.destroyed && c.go.live;
            }
            bool want = live && c.isEnabled;
            if (want && !c.onEnabled) { c.onEnabled = true; Invoke(c, "OnEnable", null); }
            else if (!want && c.onEnabled) { c.onEnabled = false; Invoke(c, "OnDisable", null); }
        }

        internal static void SyncTree(GameObject g)
        {
            if (building) return;
            var all = new List<Component>();
            Gather(g, all);
            foreach (Component c in all) Sync(c);
        }

        static void Gather(GameObject g, List<Component> all)
        {
            all.AddRange(g.comps);
            foreach (Transform k in g.transform.kids) Gather(k.gameObject, all);
        }

        internal static void DestroyNow(Object o)
        {
            version++;
            if ((object)o == null || o.destroyed || o is Transform) return;
            if (!(o is GameObject || o is Component)) { o.destroyed = true; return; }
            var g = o as GameObject;
            bool isGo = (object)g != null;
            var all = new List<Component>();
            if (isGo) Gather(g, all);
            else all.Add((Component)o);
            foreach (Component c in all) if (c.onEnabled && !c.destroyed) { c.onEnabled = false; Invoke(c, "OnDisable", null); }
            foreach (Component c in all) if (c.awoken && !c.destroyed) Invoke(c, "OnDestroy", null);
            foreach (Component c in all) { c.destroyed = true; c.go.destroyed |= isGo; }
            if (isGo)
            {
                g.destroyed = true;
                if (g.transform.par != null) g.transform.par.kids.Remove(g.transform);
            }
            else ((Component)o).go.comps.Remove((Component)o);
        }

        static void Compact()
        {
            objects.RemoveAll(g => g.destroyed);
            components.RemoveAll(c => c.destroyed);
        }
    }

    public static class Time
    {
        internal static double now;
        public static float time { get { return (float)now; } }
        /// <summary>
        /// A writable field here, set by Step to 0.02 times timeScale, or to fixedDeltaTime during
        /// FixedUpdate; in Unity it is read-only.
        /// </summary>
        public static float deltaTime = 0.02f;
        /// <summary>
        /// Fixed at 0.02 and read-only here; Unity's also defaults to 0.02 but can be set.
        /// </summary>
        public static float fixedDeltaTime { get { return 0.02f; } }
        public static float timeScale = 1f;
    }

    public static class Application
    {
        public static bool quitRequested;
        public static int loadedLevel = -1;
        public static string loadedLevelName = "";
        /// <summary>
        /// Always English here; Unity reports the operating system's language.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        /// <summary>
        /// Only sets a flag for callers to read; Unity's Quit shuts the player down.
        /// </summary>
        public static void Quit() { quitRequested = true; }
        public static void LoadLevel(int index)
        {
            if (Engine.levels.ContainsKey(index)) Engine.pendingLevel = index;
            else Debug.LogError("Level " + index + " is not registered");
        }
        public static void LoadLevel(string name)
        {
            int i = Engine.LevelIndex(name);
            if (i < 0) Debug.LogError("Level '" + name + "' is not registered");
            else Engine.pendingLevel = i;
        }
    }
}
