// Stand-in for Unity's player loop: scenes, frame steps, life cycle calls, coroutines, Invoke, Destroy and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal class Invocation { public MonoBehaviour owner; public string method; public float time, rate; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
        internal static readonly List<string> sceneNames = new List<string>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        internal static bool building, loading, inStep;
        static string pendingLoad;
        static bool pendingAdditive;
        static long frames;

        public static string Clipboard { get; set; } = "";
        public static List<string> OpenedURLs { get; } = new List<string>();
        public static List<string> EvaluatedScripts { get; } = new List<string>();
        public static List<Exception> Errors { get; } = new List<Exception>();
        public static IEnumerable<GameObject> AllGameObjects => objects.Where(g => !g.destroyed).ToArray();

        public static void RegisterScene(string name, Action builder)
        {
            if (!scenes.ContainsKey(name)) sceneNames.Add(name);
            scenes[name] = builder;
        }

        public static void LoadScene(string name) => LoadScene(name, false);
        internal static void LoadScene(string name, bool additive)
        {
            if (inStep || loading || Application.loadedLevel >= 0) { pendingLoad = name; pendingAdditive = additive; }
            else DoLoad(name, additive);
        }

        public static void Step(float seconds)
        {
            // Frames here are a fixed 1/30 s, unlike Unity, where frame time varies. The small
            // epsilon keeps float error from adding a frame: Step(0.1f) gives 0.1f * 30 =
            // 3.0000000447, minus 1e-6, ceiling 3 frames rather than 4.
            int n = (int)Math.Ceiling(seconds * 30.0 - 1e-6);
            for (int i = 0; i < n; i++) Step();
        }

        public static void Step()
        {
            inStep = true;
            try
            {
                Time.frameCount++;
                // Time.time here is frames / 30 and ignores Time.timeScale, unlike Unity, where
                // scaled time slows or stops with it. It is taken before frames is increased, so
                // the first Step has frameCount 1 and time 0.
                Time.time = (float)(frames / 30.0);
                foreach (MonoBehaviour mb in Behaviours())
                    if (!mb.started && mb.awoken && mb.enabled && !mb.destroyed && mb.go.activeInHierarchy) { mb.started = true; Call(mb, "Start"); }
                // Each step runs only Start, Update, Invoke calls, coroutines, LateUpdate and
                // queued Destroy calls; FixedUpdate, physics and OnGUI are never called here,
                // unlike in Unity.
                Phase("Update");
                RunInvokes();
                RunCoroutines();
                Phase("LateUpdate");
                foreach (var d in destroys.Where(d => d.time <= Time.time).ToArray()) { destroys.Remove(d); DestroyNow(d.obj); }
            }
            finally { inStep = false; }
            Input.EndFrame();
            frames++;
            if (pendingLoad != null) { string n = pendingLoad; pendingLoad = null; DoLoad(n, pendingAdditive); }
        }

        public static void Reset()
        {
            foreach (GameObject g in objects) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
            objects.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear();
            pendingLoad = null; building = loading = inStep = false; frames = 0;
            Time.time = 0; Time.frameCount = 0; Time.timeScale = 1f;
            Input.Reset();
            Clipboard = ""; OpenedURLs.Clear(); EvaluatedScripts.Clear(); Errors.Clear();
            Application.loadedLevelName = ""; Application.loadedLevel = -1; Application.targetFrameRate = -1;
            Screen.fullScreen = false; Screen.sleepTimeout = -2; Cursor.visible = true;
            PlayerPrefs.Forget();
        }

        static void DoLoad(string name, bool additive)
        {
            if (!scenes.TryGetValue(name, out Action builder)) { Debug.LogError("Scene '" + name + "' couldn't be loaded: not registered"); return; }
            loading = true;
            try
            {
                if (!additive)
                    foreach (GameObject g in objects.ToArray())
                        if (!g.destroyed && g.tr.parentT == null && !g.dontDestroy) DestroyNow(g);
                bool first = Application.loadedLevel < 0;
                if (!additive) { Application.loadedLevelName = name; Application.loadedLevel = sceneNames.IndexOf(name); }
                building = true;
                try { builder(); }
                finally { building = false; }
                foreach (GameObject g in objects.ToArray())
                    if (!g.destroyed && g.tr.parentT == null && g.activeInHierarchy) Propagate(g, true);
                if (!first)
                    foreach (GameObject g in objects.ToArray()) Message(g, "OnLevelWasLoaded", sceneNames.IndexOf(name));
            }
            finally { loading = false; }
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject g in objects)
                if (!g.destroyed) foreach (Component c in g.components) if (c is MonoBehaviour mb) list.Add(mb);
            return list;
        }

        static void Phase(string method)
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.started && mb.enabled && !mb.destroyed && mb.go.activeInHierarchy) Call(mb, method);
        }

        static void RunInvokes()
        {
            foreach (Invocation inv in invokes.ToArray())
            {
                if (!invokes.Contains(inv) || Time.time < inv.time) continue;
                if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
                if (inv.rate > 0) inv.time += inv.rate; else invokes.Remove(inv);
                MethodInfo m = FindMethod(inv.owner.GetType(), inv.method, 0);
                if (m == null) Debug.LogError("Trying to Invoke method " + inv.method + " that doesn't exist");
                else Run(inv.owner, m, null);
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
                if (Time.frameCount < co.readyFrame || Time.time < co.readyTime || (co.waitFor != null && !co.waitFor.done)) continue;
                Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e); co.done = true; break; }
                if (co.done) break;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; WakeWaiters(co); }
                    continue;
                }
                object y = top.Current;
                co.readyFrame = Time.frameCount + 1;
                co.readyTime = 0;
                co.waitFor = null;
                // Any other yielded value, including null, WaitForEndOfFrame and AsyncOperation,
                // resumes on the next frame here. Unity resumes WaitForEndOfFrame at the end of
                // the same frame and waits on an AsyncOperation until it is done.
                if (y is WaitForSeconds w) co.readyTime = Time.time + w.seconds;
                else if (y is Coroutine c) co.waitFor = c;
                else if (y is IEnumerator e) { co.stack.Push(e); continue; }
                break;
            }
        }

        static void WakeWaiters(Coroutine finished)
        {
            if (!inStep) return;
            foreach (Coroutine w in coroutines.ToArray())
                if (!w.done && w.waitFor == finished && Time.frameCount >= w.readyFrame) { w.waitFor = null; Advance(w); }
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine c in coroutines) if (ReferenceEquals(c.owner, mb)) c.done = true;
        }

        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            if (methods.TryGetValue((type, name, argc), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argc);
                if (found != null) break;
            }
            return methods[(type, name, argc)] = found;
        }

        internal static bool Call(Component c, string name)
        {
            MethodInfo m = FindMethod(c.GetType(), name, 0);
            if (m != null) Run(c, m, null);
            return m != null;
        }

        internal static bool Message(GameObject g, string name, object value)
        {
            if (g.destroyed || !g.activeInHierarchy) return false;
            bool any = false;
            foreach (Component c in g.components.ToArray())
            {
                if (c.destroyed || !(c is MonoBehaviour)) continue;
                Type t = c.GetType();
                MethodInfo m = value != null ? FindMethod(t, name, 1) ?? FindMethod(t, name, 0) : FindMethod(t, name, 0) ?? FindMethod(t, name, 1);
                if (m == null) continue;
                any = true;
                Run(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            return any;
        }

        static void Run(Component target, MethodInfo m, object[] args)
        {
            try
            {
                object r = m.Invoke(target, args);
                if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }

        internal static void Report(Exception e)
        {
            Errors.Add(e);
            Debug.LogException(e);
        }

        internal static void Propagate(GameObject g, bool on)
        {
            if (g.destroyed) return;
            foreach (Component c in g.components.ToArray())
            {
                if (c.destroyed || (building && !c.awoken)) continue;
                if (on) { if (!g.activeInHierarchy) return; Activate(c); }
                else
                {
                    if (c is Behaviour b && b.onEnabled) { b.onEnabled = false; Call(c, "OnDisable"); }
                    if (c is MonoBehaviour mb) StopCoroutines(mb);
                }
            }
            foreach (Transform ch in g.tr.children.ToArray())
            {
                if (on && !g.activeInHierarchy) return;
                if (ch.gameObject.activeSelfFlag) Propagate(ch.gameObject, on);
            }
        }

        internal static void Activate(Component c)
        {
            if (!c.awoken) { c.awoken = true; Call(c, "Awake"); }
            if (c is Behaviour b && b.enabled && !b.onEnabled && !c.destroyed && c.go.activeInHierarchy) { b.onEnabled = true; Call(c, "OnEnable"); }
        }

        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            if (o is GameObject g)
            {
                if (g.activeInHierarchy) Propagate(g, false);
                Kill(g);
                g.tr.parentT?.children.Remove(g.tr);
            }
            else if (o is Transform) Debug.LogError("Can't destroy Transform component");
            else if (o is Component c)
            {
                c.go.components.Remove(c);
                if (c is Behaviour b && b.onEnabled) { b.onEnabled = false; Call(c, "OnDisable"); }
                if (c.awoken) Call(c, "OnDestroy");
                if (c is MonoBehaviour mb) { StopCoroutines(mb); invokes.RemoveAll(i => ReferenceEquals(i.owner, mb)); }
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        static void Kill(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
            {
                if (c.awoken && !(c is Transform)) Call(c, "OnDestroy");
                if (c is MonoBehaviour mb) { StopCoroutines(mb); invokes.RemoveAll(i => ReferenceEquals(i.owner, mb)); }
                c.destroyed = true;
            }
            foreach (Transform ch in g.tr.children.ToArray()) Kill(ch.gameObject);
            g.destroyed = true;
            objects.Remove(g);
        }

        internal static Object Clone(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                var o = (Object)memberwiseClone.Invoke(original, null);
                o.NewIdentity();
                o.name = original.name + "(Clone)";
                return o;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var clones = new List<Component>();
            GameObject copy = CloneTree(src, parent, map, clones);
            copy.name = src.name + "(Clone)";
            foreach (Component k in clones)
                for (Type t = k.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Every instance field, serialized or not, was carried over by
                        // MemberwiseClone. Only references into the cloned tree, Object arrays and
                        // List<> of Object are rewritten, so other reference fields, such as a
                        // List<int>, stay shared with the original; Unity's Instantiate copies
                        // serialized fields only.
                        object v = f.GetValue(k), n = Remap(v, map);
                        if (!ReferenceEquals(v, n)) f.SetValue(k, n);
                    }
            if (!building && copy.activeInHierarchy) Propagate(copy, true);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> clones)
        {
            var g = new GameObject(src.name, src.tr is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            g.tag = src.tag;
            g.layer = src.layer;
            g.activeSelfFlag = src.activeSelfFlag;
            g.tr.CopyFrom(src.tr);
            if (parent != null) { g.tr.parentT = parent; parent.children.Add(g.tr); }
            map[src] = g;
            map[src.tr] = g.tr;
            foreach (Component c in src.components)
            {
                if (c.destroyed || c is Transform) continue;
                var k = (Component)memberwiseClone.Invoke(c, null);
                k.ResetForClone(g);
                g.components.Add(k);
                map[c] = k;
                clones.Add(k);
            }
            foreach (Transform ch in src.tr.children)
                if (!ch.destroyed) CloneTree(ch.gameObject, g.tr, map, clones);
            return g;
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object n) ? n : v;
                // UnityEvent fields become new empty events, so no listener carries over, unlike
                // Unity, whose Instantiate keeps persistent listeners.
                case Events.UnityEventBase e: return Activator.CreateInstance(e.GetType(), true);
                case Array a when a.Rank == 1 && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()):
                    var b = (Array)a.Clone();
                    for (int i = 0; i < a.Length; i++) b.SetValue(Remap(a.GetValue(i), map), i);
                    return b;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)
                                  && typeof(Object).IsAssignableFrom(v.GetType().GetGenericArguments()[0]):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object x in l) nl.Add(Remap(x, map));
                    return nl;
            }
            return v;
        }
    }
}
