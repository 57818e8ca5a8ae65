// The engine stand-in's player loop, driven by the host program (and by tests): it calls the
// scripts' Awake/Start/Update/OnDestroy/OnApplicationQuit, runs Invoke/InvokeRepeating,
// coroutines and delayed Destroy, loads the scenes the host registers, and runs actions posted
// from other threads. Everything runs on the thread that calls Tick(). Time is real time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Invocation> invokes = new List<Invocation>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<string, Action<GameObject>> scenes = new Dictionary<string, Action<GameObject>>();
        private static readonly Queue<Action> posted = new Queue<Action>();
        private static readonly Dictionary<string, MethodInfo[]> methodCache = new Dictionary<string, MethodInfo[]>();
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static string pendingLevel;
        private static bool quitRequested, quitDone;

        internal static string persistentDataPath = string.Empty;
        internal static string streamingAssetsPath = string.Empty;
        internal static string loadedLevelName = string.Empty;
        internal static int frameCount;
        internal static double lastFrame;
        internal static double deltaTime;

        private class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
            public double repeat;
        }

        internal static double Now { get { return clock.Elapsed.TotalSeconds; } }

        public static void Configure(string persistentData, string streamingAssets)
        {
            persistentDataPath = persistentData.TrimEnd('/');
            streamingAssetsPath = streamingAssets.TrimEnd('/');
            System.IO.Directory.CreateDirectory(persistentDataPath);
            PlayerPrefs.Reload();
        }

        public static void RegisterScene(string name, Action<GameObject> buildUiRoot)
        {
            scenes[name] = buildUiRoot;
        }

        // Thread-safe: the action runs on the player loop at the next Tick.
        public static void Post(Action action)
        {
            lock (posted) posted.Enqueue(action);
        }

        public static bool QuitRequested { get { return quitDone; } }

        public static IList<GameObject> Roots { get { return roots.AsReadOnly(); } }

        // Tests: destroys every object (kept ones too) and forgets pending work.
        public static void Reset()
        {
            foreach (GameObject root in roots.ToArray()) DestroyNow(root);
            roots.Clear();
            behaviours.Clear();
            invokes.Clear();
            coroutines.Clear();
            destroys.Clear();
            lock (posted) posted.Clear();
            pendingLevel = null;
            loadedLevelName = string.Empty;
            quitRequested = quitDone = false;
        }

        // One frame of the player loop.
        public static void Tick()
        {
            double now = Now;
            deltaTime = frameCount == 0 ? 0 : now - lastFrame;
            lastFrame = now;
            frameCount++;

            List<Action> actions;
            lock (posted)
            {
                actions = new List<Action>(posted);
                posted.Clear();
            }
            foreach (Action a in actions) Guard(a);

            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.destroyed || mb.started || !mb.awoken || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
                mb.started = true;
                // Start is called by reflection and its return value is dropped, so a Start
                // written as an IEnumerator never runs its body here. Unity runs such a Start as a
                // coroutine.
                CallMessage(mb, "Start");
            }
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && mb.started && mb.enabled && mb.gameObject.activeInHierarchy) CallMessage(mb, "Update");

            foreach (Invocation inv in invokes.ToArray())
            {
                if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
                if (inv.due > Now || !invokes.Contains(inv)) continue;
                if (inv.repeat < 0) invokes.Remove(inv);
                else inv.due = Now + Math.Max(inv.repeat, 0.001);
                Guard(() => Call(inv.owner, inv.method, null, false));
            }

            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || c.owner.destroyed) { coroutines.Remove(c); continue; }
                if (Ready(c)) Step(c);
                if (c.done) coroutines.Remove(c);
            }

            foreach (KeyValuePair<Object, double> d in destroys.ToArray())
            {
                if (d.Value > Now) continue;
                destroys.Remove(d);
                DestroyNow(d.Key);
            }

            if (pendingLevel != null) ApplyLevel();
            if (quitRequested && !quitDone)
            {
                quitDone = true;
                foreach (MonoBehaviour mb in behaviours.ToArray())
                    if (!mb.destroyed && mb.awoken) CallMessage(mb, "OnApplicationQuit");
            }
        }

        internal static void LoadLevel(string name) { pendingLevel = name; }
        internal static void Quit() { quitRequested = true; }

        private static void ApplyLevel()
        {
            string name = pendingLevel;
            pendingLevel = null;
            Action<GameObject> build;
            if (!scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded: it is not registered.");
                return;
            }
            foreach (GameObject root in roots.ToArray())
                if (!root.keepOnLoad) DestroyNow(root);
            loadedLevelName = name;
            // A scene here is a single new "UI Root" object filled by the builder the host
            // registered, not saved scene content as in Unity.
            GameObject uiRoot = new GameObject("UI Root");
            Guard(() => build(uiRoot));
        }

        internal static void Register(MonoBehaviour mb)
        {
            behaviours.Add(mb);
            if (mb.gameObject.activeInHierarchy) Awake(mb);
        }

        private static void Awake(MonoBehaviour mb)
        {
            if (mb.awoken || mb.destroyed) return;
            mb.awoken = true;
            CallMessage(mb, "Awake");
        }

        internal static void OnActivated(GameObject go)
        {
            if (go.isAsset || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour) Awake((MonoBehaviour)c);
            foreach (Transform child in go.transform.children.ToArray()) OnActivated(child.gameObject);
        }

        // As in the engine, deactivating an object stops the coroutines of its scripts.
        internal static void OnDeactivated(GameObject go)
        {
            foreach (Coroutine c in coroutines)
                if (!c.owner.destroyed && IsUnder(c.owner.gameObject, go)) c.done = true;
        }

        private static bool IsUnder(GameObject go, GameObject ancestor)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                if (t.gameObject == ancestor) return true;
            return false;
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            destroys.Add(new KeyValuePair<Object, double>(obj, Now + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c);
                go.destroyed = true;
                Transform parent = go.transform.parent;
                if (parent != null) parent.children.Remove(go.transform);
                else roots.Remove(go);
                return;
            }
            Component comp = obj as Component;
            // A Transform here is only flagged destroyed and its object stays, whereas Unity
            // refuses to destroy a Transform and logs an error.
            if (comp != null && !(comp is Transform))
            {
                DestroyComponent(comp);
                comp.gameObject.components.Remove(comp);
                return;
            }
            obj.destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            // Only OnDestroy is sent, whereas Unity first sends OnDisable to an enabled script.
            if (mb != null && mb.awoken && !mb.destroyed) CallMessage(mb, "OnDestroy");
            c.destroyed = true;
            if (mb != null) behaviours.Remove(mb);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new Invocation { owner = owner, method = method, due = Now + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => i.owner == owner && i.method == method);
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return invokes.Exists(i => i.owner == owner && i.method == method);
        }

        // Runs the routine to its first yield at once, as the engine does.
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            Coroutine c = new Coroutine { owner = owner, methodName = name, routine = routine };
            Step(c);
            if (!c.done) coroutines.Add(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string name)
        {
            foreach (Coroutine c in coroutines)
                if (c.owner == owner && c.methodName == name) c.done = true;
        }

        private static bool Ready(Coroutine c)
        {
            // WaitForSeconds is measured in real seconds on the stopwatch, so a time scale has no
            // effect, whereas Unity's counts scaled game time.
            if (c.wait is WaitForSeconds) return Now >= c.waitUntil;
            if (c.wait is WWW) return ((WWW)c.wait).isDone;
            // Any other yielded value, including a nested Coroutine, resumes on the next frame.
            // Unity instead waits for a yielded Coroutine to finish, and resumes after
            // WaitForEndOfFrame at the end of the same frame.
            return frameCount > c.steppedFrame;
        }

        private static void Step(Coroutine c)
        {
            c.steppedFrame = frameCount;
            bool moved;
            try { moved = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); c.done = true; return; }
            if (c.done) return;
            if (!moved) { c.done = true; return; }
            object y = c.routine.Current;
            c.wait = y;
            if (y is WaitForSeconds) c.waitUntil = Now + ((WaitForSeconds)y).seconds;
        }

        // Calls a method of the object's scripts by name (any visibility); true when one exists.
        internal static bool Deliver(GameObject go, string method, object value)
        {
            bool found = false;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed || Find(mb.GetType(), method, value) == null) continue;
                found = true;
                Guard(() => Call(mb, method, value, false));
            }
            return found;
        }

        internal static object Call(MonoBehaviour target, string method, object value, bool quiet)
        {
            MethodInfo m = Find(target.GetType(), method, value);
            if (m == null)
            {
                if (!quiet) Debug.LogError("Trying to invoke method: " + target.GetType().Name + "." + method + " couldn't be called.");
                return null;
            }
            object[] args = m.GetParameters().Length == 0 ? new object[0] : new object[] { value };
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        private static void CallMessage(MonoBehaviour mb, string message)
        {
            MethodInfo m = Find(mb.GetType(), message, null);
            if (m == null || m.GetParameters().Length != 0) return;
            Guard(() => Call(mb, message, null, false));
        }

        private static MethodInfo Find(Type type, string name, object value)
        {
            string key = type.FullName + ":" + name;
            MethodInfo[] all;
            if (!methodCache.TryGetValue(key, out all))
            {
                List<MethodInfo> list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.GetParameters().Length <= 1) list.Add(m);
                all = list.ToArray();
                methodCache[key] = all;
            }
            MethodInfo noArg = null;
            foreach (MethodInfo m in all)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) { if (noArg == null) noArg = m; }
                else if (value != null && ps[0].ParameterType.IsInstanceOfType(value)) return m;
            }
            return noArg;
        }

        private static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
