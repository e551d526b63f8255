// Engine stand-in (not Unity): the host's part. Runs frames (messages, coroutines, deferred destroys, scene loads),
// holds the input state, the build list of scenes and registered resources. Host and tests drive the game through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static event Action Resetting;
        public static Action<int, string> SceneLoading;
        public static float FixedStep { get; set; } = 0.02f;
        public static bool QuitRequested { get; internal set; }
        public static readonly List<Exception> Exceptions = new();   // exceptions thrown by game code inside messages/coroutines

        static string dataPath = Path.Combine(Path.GetTempPath(), "UnityEngineStandIn");
        public static string DataPath { get => dataPath; set { dataPath = value; PlayerPrefs.Forget(); } }

        internal static readonly List<GameObject> objects = new();
        internal static readonly List<MonoBehaviour> behaviours = new();
        internal static readonly List<(Object obj, float at)> pendingDestroys = new();
        internal static readonly List<Coroutine> routines = new();
        internal static readonly List<AsyncOperation> loads = new();
        internal static readonly Dictionary<string, Object> resources = new();
        internal static string[] scenes = new string[0];
        internal static int loadedLevel;
        internal static double fixedAccumulator;

        public static void Reset()
        {
            foreach (var g in objects) { g.destroyed = true; foreach (var c in g.comps) c.destroyed = true; }
            foreach (var r in routines) r.done = true;
            objects.Clear(); behaviours.Clear(); pendingDestroys.Clear(); routines.Clear(); loads.Clear(); resources.Clear();
            scenes = new string[0];
            loadedLevel = 0;
            Time.Reset();
            fixedAccumulator = 0;
            Input.Reset();
            QuitRequested = false;
            Exceptions.Clear();
            PlayerPrefs.Forget();
            Resetting?.Invoke();
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        public static void Hold(KeyCode key, bool down = true) => Input.Hold(key, down);
        public static void Press(KeyCode key) => Input.Press(key);
        public static void HoldButton(string name, bool down = true) => Input.HoldButton(name, down);
        public static void SetAxis(string name, float value) => Input.axes[name] = value;
        public static void SetMouse(Vector3 position, bool leftButton) { Input.mouse = position; Input.Hold(KeyCode.Mouse0, leftButton); }

        public static void SetScenes(params string[] names) => scenes = names ?? new string[0];
        public static void LoadNow(int index) => LoadScene(index);

        // registers obj under a Resources path (null path: only marks it as an asset). A registered GameObject
        // becomes a prefab: out of the scene, it gets no messages, is not found, and survives scene loads.
        public static void Register(string resourcesPath, Object obj)
        {
            if (obj is GameObject g)
            {
                var list = new List<GameObject>();
                GameObject.Walk(g, list, true);
                foreach (var x in list) { x.asset = true; foreach (var c in x.comps) if (c is MonoBehaviour mb) StopRoutines(mb); }
            }
            if (resourcesPath != null) resources[Resources.Key(resourcesPath)] = obj;
        }

        public static void SendMessageTo(GameObject go, string message, object arg = null)
        {
            if (!go || !go.activeInHierarchy) return;
            foreach (var c in go.comps.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) Send(mb, message, arg);
        }

        // ---- the frame ----
        static void Frame()
        {
            Time.BeginFrame(FixedStep);
            Input.BeginFrame();
            RunStarts();
            fixedAccumulator += Time.deltaTime;
            while (FixedStep > 0 && fixedAccumulator >= FixedStep - 1e-6)
            {
                fixedAccumulator -= FixedStep;
                Time.inFixedStep = true;
                Each("FixedUpdate");
                Time.inFixedStep = false;
                ResumeRoutines(Phase.Fixed);
                RunStarts();
            }
            Each("Update");
            ResumeRoutines(Phase.Update);
            Each("LateUpdate");
            Each("OnGUI");
            ResumeRoutines(Phase.EndOfFrame);
            FlushDestroys();
            DoPendingLoad();
            Input.EndFrame();
        }

        static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.awoken && mb.enabled && !mb.go.asset && mb.go.activeInHierarchy;

        static void RunStarts()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                bool any = false;
                foreach (var mb in behaviours.ToArray())
                {
                    if (mb.started || !Runs(mb)) continue;
                    mb.started = any = true;
                    Send(mb, "Start");
                }
                if (!any) return;
            }
        }

        static void Each(string message)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.started && Runs(mb)) Send(mb, message);
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string), MethodInfo> methods = new();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (candidate.Name == name && candidate.GetParameters().Length <= 1 && !candidate.IsGenericMethodDefinition) { m = candidate; if (m.GetParameters().Length == 0) break; }
            return methods[(type, name)] = m;
        }

        // calls the method `message` on mb if it has one (no or one parameter); an IEnumerator result runs as a coroutine
        internal static void Send(MonoBehaviour mb, string message, object arg = null)
        {
            var m = FindMethod(mb.GetType(), message);
            if (m == null) return;
            var ps = m.GetParameters();
            if (ps.Length == 1 && arg != null && !ps[0].ParameterType.IsInstanceOfType(arg)) return;
            try
            {
                var r = m.Invoke(mb, ps.Length == 0 ? null : new[] { arg });
                if (r is IEnumerator e && !mb.destroyed && mb.go.activeInHierarchy) StartRoutine(mb, e);
            }
            catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Console.WriteLine(e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace);
        }

        // ---- coroutines ----
        internal enum Phase { Update, Fixed, EndOfFrame }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            routines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopRoutines(MonoBehaviour owner)
        {
            foreach (var co in routines) if (ReferenceEquals(co.owner, owner)) co.done = true;
        }

        static void Advance(Coroutine co)
        {
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Report(e); more = false; }
            if (!more || co.done)
            {
                co.done = true;
                // a coroutine waiting on this one goes on at once, as a nested call would
                if (co.waiter is { done: false } p && ReferenceEquals(p.wait, co)) Advance(p);
                return;
            }
            var cur = co.routine.Current;
            co.frame = Time.frameCount;
            if (cur is WaitForSeconds w) co.until = Time.time + w.seconds;
            else if (cur is IEnumerator inner) cur = StartRoutine(co.owner, inner);
            if (cur is Coroutine child) child.waiter = co;
            co.wait = cur;
        }

        static bool Ready(Coroutine co, Phase phase)
        {
            switch (co.wait)
            {
                case WaitForEndOfFrame: return phase == Phase.EndOfFrame;
                case WaitForFixedUpdate: return phase == Phase.Fixed;
                default:
                    if (phase != Phase.Update) return false;
                    return co.wait switch
                    {
                        WaitForSeconds => Time.time >= co.until - 1e-5f && Time.frameCount > co.frame,
                        Coroutine inner => inner.done,
                        AsyncOperation a => a.isDone,
                        _ => Time.frameCount > co.frame,
                    };
            }
        }

        static void ResumeRoutines(Phase phase)
        {
            foreach (var co in routines.ToArray())
                if (!co.done && Ready(co, phase)) Advance(co);
            routines.RemoveAll(co => co.done);
        }

        // ---- destroy ----
        internal static void FlushDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var due = pendingDestroys.FindAll(p => p.at <= Time.time + 1e-5f);
                if (due.Count == 0) return;
                pendingDestroys.RemoveAll(p => p.at <= Time.time + 1e-5f);
                foreach (var (obj, _) in due) DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject g)
            {
                var list = new List<GameObject>();
                GameObject.Walk(g, list, true);
                foreach (var x in list)
                    foreach (var c in x.comps.ToArray())
                        if (c is MonoBehaviour mb) Unhook(mb, x.activeInHierarchy && !x.asset);
                g.transform.par?.kids.Remove(g.transform);
                g.transform.par = null;
                foreach (var x in list)
                {
                    x.destroyed = true;
                    foreach (var c in x.comps) c.destroyed = true;
                    objects.Remove(x);
                }
            }
            else if (obj is Component c)
            {
                if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
                if (c is MonoBehaviour mb) Unhook(mb, c.go.activeInHierarchy && !c.go.asset);
                c.destroyed = true;
                c.go.comps.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Unhook(MonoBehaviour mb, bool active)
        {
            if (mb.destroyed) return;
            if (active && mb.awoken && mb.enabled) Send(mb, "OnDisable");
            if (mb.awoken) Send(mb, "OnDestroy");
            StopRoutines(mb);
            mb.destroyed = true;
            behaviours.Remove(mb);
        }

        // ---- scenes ----
        internal static int SceneIndex(string name) => Array.IndexOf(scenes, name);

        internal static AsyncOperation QueueLoad(int index)
        {
            var op = new AsyncOperation { scene = index };
            if (index < 0 || index >= scenes.Length)
            {
                if (index != -1) Debug.LogError($"Scene with build index {index} couldn't be loaded: the build list has {scenes.Length} scenes.");
                op.isDone = true;
                return op;
            }
            loads.Add(op);
            return op;
        }

        static void DoPendingLoad()
        {
            if (loads.Count == 0) return;
            var op = loads[0];
            if (!op.allowSceneActivation) { op.progress = 0.9f; return; }
            loads.RemoveAt(0);
            LoadScene(op.scene);
            op.progress = 1f;
            op.isDone = true;
        }

        static void LoadScene(int index)
        {
            FlushDestroys();
            foreach (var g in objects.ToArray())
                if (!g.destroyed && !g.asset && !g.dontDestroy && g.transform.parent is null) DestroyNow(g);
            loadedLevel = index;
            Time.LevelLoaded();
            SceneLoading?.Invoke(index, Application.loadedLevelName);
            foreach (var mb in behaviours.ToArray())
                if (!mb.destroyed && !mb.go.asset && mb.go.activeInHierarchy) Send(mb, "OnLevelWasLoaded", index);
        }

        /// <summary>
        /// Unlike a Unity player, the process keeps running after this; the host has to check
        /// QuitRequested and stop stepping frames.
        /// </summary>
        internal static void Quit()
        {
            foreach (var mb in behaviours.ToArray())
                if (!mb.destroyed && !mb.go.asset && mb.go.activeInHierarchy) Send(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
            QuitRequested = true;
        }
    }
}
