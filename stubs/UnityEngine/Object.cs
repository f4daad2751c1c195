// Stand-in for Unity (UnityEngine): written for this project; not Unity's code.
// The object model: Object (fake null after destroy), GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of every engine object; a destroyed object compares equal to null.</summary>
    public class Object
    {
        string objName = "";
        internal bool destroyed;

        /// <summary>Object name (a component's is its GameObject's).</summary>
        public virtual string name { get => objName; set => objName = value ?? ""; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().Name + ")";

        /// <summary>Copies a GameObject tree (or a component's tree, returning the matching component).</summary>
        public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, null);
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null);

        /// <summary>Destroys at the end of the frame (or after t seconds).</summary>
        public static void Destroy(Object obj) => Engine.DestroyLater(obj, 0f);
        /// <summary>Destroys at once.</summary>
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
    }

    /// <summary>A scene object holding components; the first component is its Transform.</summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool activeSelfValue = true;
        /// <summary>True for prefab templates from bundles: not in the scene, no messages.</summary>
        internal bool template;
        int layerValue;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            template = Engine.buildingTemplate;
            tr = new Transform();
            tr.go = this;
            comps.Add(tr);
            if (!template) Engine.Register(this);
            if (components != null) foreach (Type t in components) AddComponent(t);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        public int layer { get => layerValue; set => layerValue = value; }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => activeSelfValue;
        /// <summary>Active itself and in every ancestor, and in the live scene.</summary>
        public bool activeInHierarchy => !template && !destroyed && activeChain;
        internal bool activeChain
        {
            get { for (Transform t = tr; t != null; t = t.parentTr) if (!t.go.activeSelfValue) return false; return true; }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            activeSelfValue = value;
            Engine.Refresh(this);
        }

        /// <summary>First active object with that name (a leading path with '/' is matched from a root).</summary>
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string p = name.TrimStart('/');
                int i = p.IndexOf('/');
                string root = i < 0 ? p : p.Substring(0, i);
                foreach (GameObject g in Engine.AllObjects)
                    if (g.tr.parentTr == null && g.name == root && g.activeInHierarchy)
                    {
                        Transform f = i < 0 ? g.tr : g.tr.Find(p.Substring(i + 1));
                        if (f != null && f.gameObject.activeInHierarchy) return f.gameObject;
                    }
                return null;
            }
            foreach (GameObject g in Engine.AllObjects) if (g.name == name && g.activeInHierarchy) return g;
            return null;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        /// <summary>Adds a component; Awake and OnEnable run at once when the object is active in the scene.</summary>
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return tr;
            Component c;
            if (type == typeof(RectTransform))
            {
                if (tr is RectTransform) return tr;
                c = tr.ToRect();
                return c;
            }
            c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (Component c in comps) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>() { var l = new List<T>(); foreach (Component c in comps) if (c is T t && !c.destroyed) l.Add(t); return l.ToArray(); }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) { T[] a = GetComponentsInChildren<T>(includeInactive); return a.Length > 0 ? a[0] : default; }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        /// <summary>Components of this object and its descendants, depth first (inactive ones skipped unless asked).</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var l = new List<T>();
            Collect(this, includeInactive, l);
            return l.ToArray();
        }
        static void Collect<T>(GameObject g, bool inactive, List<T> l)
        {
            if (!inactive && !g.activeChain) return;
            foreach (Component c in g.comps) if (c is T t && !c.destroyed) l.Add(t);
            foreach (Transform ch in g.tr.children) Collect(ch.go, inactive, l);
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = tr; t != null; t = t.parentTr) { T c = t.go.GetComponent<T>(); if (c != null && !(c is Object o && o.destroyed)) return c; }
            return default;
        }
    }

    /// <summary>Something attached to a GameObject.</summary>
    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;
        public GameObject gameObject => go;
        public Transform transform => go?.tr;
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
    }

    /// <summary>A component that can be enabled and disabled.</summary>
    public class Behaviour : Component
    {
        bool enabledValue = true;
        /// <summary>Last state told to the script (OnEnable sent and no OnDisable since).</summary>
        internal bool wasOn;
        public bool enabled
        {
            get => enabledValue;
            set { if (enabledValue == value) return; enabledValue = value; if (go != null) Engine.Refresh(go, this); }
        }
        public bool isActiveAndEnabled => enabledValue && go != null && go.activeInHierarchy;
    }

    /// <summary>Base class of scripts: messages by reflection, coroutines.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
        /// <summary>Starts the named IEnumerator method (any visibility, base classes too).</summary>
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var r = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
            return Engine.StartCoroutine(this, r, methodName);
        }
        public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, c => c.methodName == methodName);
    }

    /// <summary>Base of yield instructions.</summary>
    public class YieldInstruction { }
    /// <summary>Resumes after the given scaled seconds.</summary>
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    /// <summary>Resumes at the end of the frame.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>Resumes after the next FixedUpdate.</summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>A running coroutine; also a yield instruction that waits for it to finish.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int waitFrame;
        internal float waitUntil;
        internal bool waitInEnd;
        internal bool done;
    }

    /// <summary>An operation finishing on a later frame.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal int doneFrame = Engine.frameCount + 1;
        public bool isDone => Engine.frameCount >= doneFrame;
    }
}
