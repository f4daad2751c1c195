// Stand-in for Unity (UnityEngine): written for this project; not Unity's code.
// The frame loop that the host (example, tests) drives in place of the Unity player, the scene registry,
// message dispatch by reflection, coroutines, deferred destroy and Instantiate's deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>Stand-in only: steps frames and feeds screen, pointer, keys and focus.</summary>
    public static class Engine
    {
        /// <summary>Time.deltaTime, also inside FixedUpdate.</summary>
        public static float deltaTime = 1f / 60f;
        /// <summary>Game time: advances by deltaTime each frame.</summary>
        public static float time;
        public static int frameCount;
        /// <summary>Raised once a frame after Update and its coroutines, before LateUpdate.</summary>
        public static event Action Tick;
        /// <summary>Exceptions thrown by game code called from the loop (each also printed).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>Labels drawn by GUI.Button in this frame's OnGUI.</summary>
        public static readonly List<string> GuiLabels = new List<string>();

        internal static bool buildingTemplate;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
        static bool inEndPhase;

        /// <summary>Every live (not destroyed, not template) GameObject, active or not, in creation order.</summary>
        public static IEnumerable<GameObject> AllObjects
        {
            get { foreach (GameObject g in objects.ToArray()) if (!g.destroyed && !g.template) yield return g; }
        }
        /// <summary>Live objects without a parent.</summary>
        public static IEnumerable<GameObject> Roots
        {
            get { foreach (GameObject g in AllObjects) if (g.tr.parentTr == null) yield return g; }
        }

        public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }
        public static void PointerDown(Vector2 screenPos) => Input.Down(screenPos);
        public static void PointerMove(Vector2 screenPos) => Input.Move(screenPos);
        public static void PointerUp() => Input.Up();
        public static void SetKey(KeyCode key, bool held) { if (held) Input.keys.Add(key); else Input.keys.Remove(key); }
        /// <summary>Sends OnApplicationFocus(focused) and OnApplicationPause(!focused) to active scripts.</summary>
        public static void SetFocus(bool focused)
        {
            foreach (MonoBehaviour m in scripts.ToArray()) if (m.wasOn && !m.destroyed) Call(m, "OnApplicationFocus", focused);
            foreach (MonoBehaviour m in scripts.ToArray()) if (m.wasOn && !m.destroyed) Call(m, "OnApplicationPause", !focused);
        }

        public static void Step(int frames) { for (int i = 0; i < frames; i++) Step(); }
        /// <summary>One frame, in Unity's order.</summary>
        public static void Step()
        {
            frameCount++;
            // Time advances by the fixed deltaTime every frame, so runs are repeatable; in Unity
            // deltaTime is the measured length of each frame.
            time += deltaTime;
            RunStarts();
            // FixedUpdate and Physics2D.Step run exactly once per Step with the same deltaTime,
            // whereas Unity runs them zero or more times a frame according to Time.fixedDeltaTime.
            ForEach("FixedUpdate");
            Physics2D.Step();
            RunCoroutines(false, true);
            PointerDispatch.Step();
            RunStarts();
            ForEach("Update");
            RunCoroutines(false);
            try { Tick?.Invoke(); } catch (Exception e) { Report(e); }
            RunStarts();
            ForEach("LateUpdate");
            GuiLabels.Clear();
            // OnGUI is called once per frame here; Unity calls it several times a frame, once for
            // each GUI event such as layout and repaint.
            ForEach("OnGUI");
            inEndPhase = true;
            RunCoroutines(true);
            inEndPhase = false;
            ProcessDestroys();
            Input.EndFrame();
        }

        /// <summary>Tests: destroys every object and clears the stand-in's state; time 0.</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects.ToArray()) if (g.tr.parentTr == null) DestroyNow(g);
            objects.Clear(); scripts.Clear(); coroutines.Clear(); pendingDestroy.Clear();
            Input.Clear(); GuiLabels.Clear(); Exceptions.Clear();
            time = 0; frameCount = 0; inEndPhase = false;
            PlayerPrefs.Forget();
        }

        // ---- registry and lifecycle ----
        internal static void Register(GameObject g) => objects.Add(g);

        internal static void Added(Component c)
        {
            if (c.go.template) return;
            if (c is MonoBehaviour m) scripts.Add(m);
            Refresh(c.go, c);
        }

        /// <summary>Brings Awake/OnEnable/OnDisable up to date for a subtree (or one component).</summary>
        internal static void Refresh(GameObject g, Component only = null)
        {
            if (g.template || g.destroyed) return;
            foreach (Component c in g.comps.ToArray())
            {
                if (only != null && !ReferenceEquals(c, only)) continue;
                if (c.destroyed) continue;
                bool active = g.activeInHierarchy;
                if (active && !c.awoken) { c.awoken = true; if (c is MonoBehaviour) Call(c, "Awake"); }
                if (c is Behaviour b && !c.destroyed)
                {
                    bool on = g.activeInHierarchy && b.enabled && c.awoken;
                    if (on != b.wasOn) { b.wasOn = on; if (b is MonoBehaviour) Call(b, on ? "OnEnable" : "OnDisable"); else if (!on && b is Collider2D col) Physics2D.ColliderDisabled(col); }
                }
                if (!g.activeInHierarchy && c is MonoBehaviour mb) StopCoroutines(mb, x => true);
            }
            if (only == null) foreach (Transform ch in g.tr.children.ToArray()) Refresh(ch.go);
        }

        /// <summary>Makes a built tree live: registered, scripts listed (no messages yet).</summary>
        internal static void GoLive(GameObject g)
        {
            g.template = false;
            objects.Add(g);
            foreach (Component c in g.comps) if (c is MonoBehaviour m) scripts.Add(m);
            foreach (Transform ch in g.tr.children) GoLive(ch.go);
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 20; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour m in scripts.ToArray())
                    if (!m.started && m.wasOn && !m.destroyed)
                    {
                        any = true; m.started = true;
                        if (Call(m, "Start") is IEnumerator r) StartCoroutine(m, r, null);
                    }
                if (!any) return;
            }
        }

        static void ForEach(string message)
        {
            foreach (MonoBehaviour m in scripts.ToArray())
                if (m.started && m.wasOn && !m.destroyed) Call(m, message);
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The named instance method (any visibility) of the type or its bases up to MonoBehaviour.</summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            const BindingFlags F = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(F))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) { found = m; break; }
                if (found != null) break;
            }
            methods[(type, name)] = found;
            return found;
        }

        /// <summary>Calls a message if the target declares it; exceptions are reported and swallowed.</summary>
        internal static object Call(object target, string name, object arg = null)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Report(e.InnerException); return null; }
        }

        /// <summary>SendMessage: calls the method on every enabled script of the object.</summary>
        internal static void Send(GameObject go, string method, object arg)
        {
            if (go is null || go.destroyed) return;
            // A method that no script declares is skipped silently here; Unity's SendMessage by
            // default logs an error when nothing receives the message.
            foreach (Component c in go.comps.ToArray())
                if (c is MonoBehaviour m && m.enabled && !m.destroyed) Call(m, method, arg);
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Console.WriteLine("[Exception] " + e);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (owner.go == null || !owner.go.activeInHierarchy)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, methodName = name };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (Coroutine c in coroutines) if (ReferenceEquals(c.owner, owner) && which(c)) c.done = true;
        }

        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0) { c.done = true; return; }
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e); c.done = true; return; }
                if (c.done) return;
                if (!more) { c.stack.Pop(); continue; }
                object v = top.Current;
                if (v is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = v; c.waitFrame = frameCount; c.waitInEnd = inEndPhase;
                if (v is WaitForSeconds w) c.waitUntil = time + w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine c, bool endPhase)
        {
            switch (c.wait)
            {
                case WaitForEndOfFrame _: return endPhase && (frameCount > c.waitFrame || !c.waitInEnd);
                case WaitForFixedUpdate _: return false;
            }
            if (endPhase || frameCount <= c.waitFrame) return false;
            switch (c.wait)
            {
                case WaitForSeconds _: return time + 1e-4f >= c.waitUntil;
                case AsyncOperation a: return a.isDone;
                case Coroutine other: return other.done;
                default: return true;
            }
        }

        static void RunCoroutines(bool endPhase, bool fixedPhase = false)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                MonoBehaviour o = c.owner;
                if (o.destroyed || o.go == null || !o.go.activeInHierarchy) { c.done = true; continue; }
                bool ready = fixedPhase ? c.wait is WaitForFixedUpdate && frameCount > c.waitFrame : Ready(c, endPhase);
                if (ready) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- destroy ----
        internal static void DestroyLater(Object o, float t)
        {
            if (o is null || o.destroyed) return;
            pendingDestroy.Add((o, time + t));
        }

        static void ProcessDestroys()
        {
            var due = pendingDestroy.FindAll(p => p.at <= time + 1e-4f);
            pendingDestroy.RemoveAll(p => p.at <= time + 1e-4f);
            foreach (var p in due) DestroyNow(p.obj);
            objects.RemoveAll(g => g.destroyed);
            scripts.RemoveAll(m => m.destroyed);
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject g)
            {
                var all = new List<GameObject>();
                Collect(g, all);
                foreach (GameObject x in all) foreach (Component c in x.comps.ToArray()) Disable(c);
                foreach (GameObject x in all) foreach (Component c in x.comps.ToArray()) if (c.awoken && c is MonoBehaviour && !c.destroyed) Call(c, "OnDestroy");
                foreach (GameObject x in all) { foreach (Component c in x.comps) c.destroyed = true; x.destroyed = true; }
                g.tr.parentTr?.children.Remove(g.tr);
                g.tr.parentTr = null;
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (o is Component c)
            {
                Disable(c);
                if (c.awoken && c is MonoBehaviour) Call(c, "OnDestroy");
                c.destroyed = true;
                c.go?.comps.Remove(c);
            }
            else o.destroyed = true;
        }

        static void Collect(GameObject g, List<GameObject> all)
        {
            all.Add(g);
            foreach (Transform ch in g.tr.children) Collect(ch.go, all);
        }

        static void Disable(Component c)
        {
            if (c is Behaviour b && b.wasOn) { b.wasOn = false; if (b is MonoBehaviour) Call(b, "OnDisable"); }
            if (c is MonoBehaviour m) StopCoroutines(m, x => true);
        }
    }

    /// <summary>Instantiate's deep copy of a GameObject tree.</summary>
    internal static class Cloner
    {
        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        const BindingFlags F = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static Object Clone(Object original, Transform parent, bool worldStays, (Vector3 pos, Quaternion rot)? at)
        {
            if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original is GameObject g ? g : (original as Component)?.go;
            // Anything other than a GameObject or component gets only a shallow MemberwiseClone
            // here, so lists and class instances inside it stay shared with the original and its
            // name gains no "(Clone)"; Unity copies the serialized data and renames the copy.
            if (src == null) return (Object)memberwise.Invoke(original, null);
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            bool was = Engine.buildingTemplate;
            Engine.buildingTemplate = true;
            GameObject root;
            try { root = CopyTree(src, map); } finally { Engine.buildingTemplate = was; }
            foreach (object v in new List<object>(map.Values)) if (v is Component nc && !(nc is Transform)) FixFields(nc, nc.GetType(), map);
            root.name = src.name + "(Clone)";
            Transform t = root.tr, s = src.tr;
            if (parent is null == false && parent.destroyed) parent = null;
            if (parent != null) { t.parentTr = parent; parent.children.Add(t); }
            if (at.HasValue) { t.position = at.Value.pos; t.rotation = at.Value.rot; }
            else if (parent == null || worldStays)
            {
                t.position = s.position; t.eulerAngles = s.WorldEuler;
                Vector3 ps = parent == null ? Vector3.one : parent.lossyScale, ws = s.lossyScale;
                t.lscale = new Vector3(ws.x / ps.x, ws.y / ps.y, ws.z / ps.z);
            }
            if (parent == null || !parent.go.template) { Engine.GoLive(root); Engine.Refresh(root); }
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name) { layer = src.layer, tag = src.tag };
            g.activeSelfValue = src.activeSelfValue;
            map[src] = g;
            Transform st = src.tr, t = g.tr;
            if (st is RectTransform sr) { var r = t.ToRect(); r.sizeDelta = sr.sizeDelta; r.anchorMin = sr.anchorMin; r.anchorMax = sr.anchorMax; r.pivot = sr.pivot; t = r; }
            t.lpos = st.lpos; t.lrot = st.lrot; t.lscale = st.lscale;
            map[st] = t;
            foreach (Component c in src.comps)
            {
                if (c is Transform || c.destroyed) continue;
                // MemberwiseClone copies every field, private and non-serialized ones included,
                // whereas Unity's Instantiate copies only serialized fields and leaves the others
                // at the values a new instance starts with.
                var nc = (Component)memberwise.Invoke(c, null);
                nc.go = g; nc.awoken = false;
                if (nc is Behaviour b) b.wasOn = false;
                if (nc is MonoBehaviour m) m.started = false;
                g.comps.Add(nc);
                map[c] = nc;
            }
            foreach (Transform ch in st.children)
            {
                GameObject cg = CopyTree(ch.go, map);
                cg.tr.parentTr = t; t.children.Add(cg.tr);
            }
            return g;
        }

        /// <summary>Remaps the fields of a copied object (declared from its type down to Component / object).</summary>
        static void FixFields(object o, Type type, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(F))
                {
                    if (f.FieldType.IsPrimitive || f.FieldType.IsEnum || f.FieldType == typeof(string)) continue;
                    object v = f.GetValue(o);
                    object nv = Remap(v, map);
                    if (!ReferenceEquals(v, nv)) f.SetValue(o, nv);
                }
        }

        static object Remap(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v is Delegate) return v;
            if (v is Object uo) return map.TryGetValue(uo, out object m) ? m : v;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || t.IsPointer) return v;
            if (map.TryGetValue(v, out object done)) return done;
            if (v is Array a)
            {
                var na = (Array)a.Clone();
                map[v] = na;
                Type et = t.GetElementType();
                if (!et.IsPrimitive && !et.IsEnum && et != typeof(string))
                    for (int i = 0; i < na.Length; i++) na.SetValue(Remap(na.GetValue(i), map), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (object e in (IList)v) nl.Add(Remap(e, map));
                return nl;
            }
            if (t.IsValueType)
            {
                if (t.Namespace == "UnityEngine" || t.Namespace == "System") return v;
                object boxed = memberwise.Invoke(v, null);
                FixFields(boxed, t, map);
                return boxed;
            }
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return v;
            if ((t.Attributes & TypeAttributes.Serializable) != 0)
            {
                object copy = memberwise.Invoke(v, null);
                map[v] = copy;
                FixFields(copy, t, map);
                return copy;
            }
            return v;
        }
    }
}
