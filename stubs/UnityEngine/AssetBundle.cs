// Stand-in for Unity (UnityEngine): written for this project; not Unity's code.
// Asset bundles as JSON files (format in /work/shared/DESIGN.md "Shipped data"): prefabs become inactive
// template GameObject trees, plus sprites, text assets, audio clips, fonts and the manifest.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>A loaded bundle file.</summary>
    public class AssetBundle : Object
    {
        readonly List<(string name, Object obj)> assets = new List<(string, Object)>();

        /// <summary>Reads the bundle at exactly this path; done on a later frame; assetBundle null when missing.</summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var req = new AssetBundleCreateRequest();
            // The file is read and parsed synchronously inside this call, whereas Unity loads the
            // bundle in the background; the returned request already holds the bundle, or null.
            try { req.bundle = File.Exists(path) ? Load(path) : null; }
            catch (Exception e) { Debug.LogError("Failed to read bundle " + path + ": " + e.Message); }
            if (req.bundle == null) Debug.LogError("Unable to open archive file: " + path);
            return req;
        }

        static string Bare(string n) { n = n.ToLowerInvariant(); int s = n.LastIndexOf('/'); if (s >= 0) n = n.Substring(s + 1); int d = n.LastIndexOf('.'); return d > 0 ? n.Substring(0, d) : n; }

        /// <summary>Asset by name, case-insensitive, with or without extension.</summary>
        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public Object LoadAsset(string name, Type type)
        {
            foreach (var a in assets) if (type.IsInstanceOfType(a.obj) && string.Equals(a.name, name, StringComparison.OrdinalIgnoreCase)) return a.obj;
            foreach (var a in assets) if (type.IsInstanceOfType(a.obj) && Bare(a.name) == Bare(name)) return a.obj;
            return null;
        }
        public T[] LoadAllAssets<T>() where T : Object { var l = new List<T>(); foreach (var a in assets) if (a.obj is T t) l.Add(t); return l.ToArray(); }
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (var a in assets) Engine.DestroyNow(a.obj);
            destroyed = true;
        }

        // ---- reading ----
        static AssetBundle Load(string path)
        {
            var b = new AssetBundle { name = Path.GetFileName(path) };
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            var list = doc.RootElement.GetProperty("assets").EnumerateArray().ToList();
            bool IsPrefab(JsonElement a) => !a.TryGetProperty("type", out JsonElement x) || x.GetString() == "GameObject";
            // other assets first, so that prefabs can refer to them by name
            foreach (JsonElement a in list.Where(x => !IsPrefab(x)).Concat(list.Where(IsPrefab)))
            {
                string n = a.TryGetProperty("name", out JsonElement ne) ? ne.GetString() : "";
                string type = a.TryGetProperty("type", out JsonElement te) ? te.GetString() : "GameObject";
                Object o;
                switch (type)
                {
                    case "GameObject": o = new PrefabReader(b).Build(a.GetProperty("root")); break;
                    case "TextAsset":
                        var ta = new TextAsset();
                        if (a.TryGetProperty("file", out JsonElement fe)) ta.data = File.ReadAllBytes(Path.Combine(dir, fe.GetString()));
                        else if (a.TryGetProperty("text", out JsonElement tx)) ta.data = System.Text.Encoding.UTF8.GetBytes(tx.GetString());
                        o = ta; break;
                    case "AssetBundleManifest":
                        var m = new AssetBundleManifest();
                        if (a.TryGetProperty("dependencies", out JsonElement de))
                            foreach (JsonProperty p in de.EnumerateObject())
                            {
                                var l = new List<string>();
                                foreach (JsonElement x in p.Value.EnumerateArray()) l.Add(x.GetString());
                                m.deps[p.Name] = l;
                            }
                        o = m; break;
                    default:
                        Type t = PrefabReader.FindType(type);
                        o = t != null && typeof(Object).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t) ? (Object)Activator.CreateInstance(t, true) : new Object();
                        foreach (JsonProperty p in a.EnumerateObject())
                            if (p.Name != "name" && p.Name != "type") PrefabReader.SetMember(o, p.Name, p.Value, null, b);
                        break;
                }
                if (!(o is GameObject)) o.name = Path.GetFileNameWithoutExtension(n);
                b.assets.Add((n, o));
            }
            return b;
        }

        /// <summary>Asset already in this bundle with that name and type (for references from prefabs).</summary>
        internal Object Find(string name, Type type)
        {
            foreach (var a in assets) if (type.IsInstanceOfType(a.obj) && Bare(a.name) == Bare(name)) return a.obj;
            return null;
        }
    }

    /// <summary>Result of LoadFromFileAsync.</summary>
    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle bundle;
        public AssetBundle assetBundle => bundle;
    }

    /// <summary>A bundle asset request (the game only declares a field of this type).</summary>
    public class AssetBundleRequest : AsyncOperation
    {
    }

    /// <summary>Bundle dependencies from the manifest bundle.</summary>
    public class AssetBundleManifest : Object
    {
        internal readonly Dictionary<string, List<string>> deps = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        public string[] GetDirectDependencies(string bundle) => deps.TryGetValue(bundle, out List<string> l) ? l.ToArray() : new string[0];
        /// <summary>Dependencies, transitively.</summary>
        public string[] GetAllDependencies(string bundle)
        {
            var seen = new List<string>();
            var todo = new Stack<string>(GetDirectDependencies(bundle));
            while (todo.Count > 0)
            {
                string d = todo.Pop();
                if (seen.Contains(d) || d == bundle) continue;
                seen.Add(d);
                foreach (string x in GetDirectDependencies(d)) todo.Push(x);
            }
            return seen.ToArray();
        }
    }

    /// <summary>Builds a template GameObject tree from a prefab NODE.</summary>
    internal sealed class PrefabReader
    {
        readonly AssetBundle bundle;
        GameObject root;
        readonly List<Action> late = new List<Action>();
        internal PrefabReader(AssetBundle bundle) { this.bundle = bundle; }

        internal GameObject Build(JsonElement node)
        {
            bool was = Engine.buildingTemplate;
            Engine.buildingTemplate = true;
            try
            {
                root = Node(node, null);
                foreach (Action a in late) a();
            }
            finally { Engine.buildingTemplate = was; }
            return root;
        }

        GameObject Node(JsonElement n, Transform parent)
        {
            var g = new GameObject(n.TryGetProperty("name", out JsonElement ne) ? ne.GetString() : "GameObject");
            if (root == null) root = g;
            if (n.TryGetProperty("active", out JsonElement ae)) g.activeSelfValue = ae.GetBoolean();
            if (n.TryGetProperty("layer", out JsonElement le)) g.layer = le.GetInt32();
            if (n.TryGetProperty("tag", out JsonElement tge)) g.tag = tge.GetString();
            Transform t = g.tr;
            if (n.TryGetProperty("rect", out JsonElement re)) { RectTransform r = t.ToRect(); r.sizeDelta = (Vector2)Vec(re); t = r; }
            if (n.TryGetProperty("position", out JsonElement pe)) t.lpos = Vec(pe);
            if (n.TryGetProperty("rotation", out JsonElement ro)) t.lrot = Vec(ro);
            if (n.TryGetProperty("scale", out JsonElement se)) t.lscale = Vec(se, 1f);
            if (parent != null) { t.parentTr = parent; parent.children.Add(t); }
            if (n.TryGetProperty("components", out JsonElement ce))
                foreach (JsonElement c in ce.EnumerateArray())
                {
                    // "component" may name the class instead of "type", so a field named type can be set.
                    string key = c.TryGetProperty("component", out JsonElement _) ? "component" : "type";
                    string tn = c.GetProperty(key).GetString();
                    Type type = FindType(tn);
                    if (type == null || !typeof(Component).IsAssignableFrom(type)) { Debug.LogError("Prefab " + root.name + ": unknown component type " + tn); continue; }
                    Component comp = g.AddComponent(type);
                    late.Add(() => { foreach (JsonProperty p in c.EnumerateObject()) if (p.Name != key) SetMember(comp, p.Name, p.Value, this, bundle); });
                }
            if (n.TryGetProperty("children", out JsonElement ch))
                foreach (JsonElement c in ch.EnumerateArray()) Node(c, t);
            return g;
        }

        static Vector3 Vec(JsonElement e, float dz = 0f)
        {
            float F(int i) => e.GetArrayLength() > i ? e[i].GetSingle() : (i == 2 ? dz : 0f);
            return new Vector3(F(0), F(1), F(2));
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        /// <summary>A type by full or short name from every loaded assembly (engine types first).</summary>
        internal static Type FindType(string name)
        {
            if (types.TryGetValue(name, out Type found)) return found;
            foreach (Assembly asm in new[] { typeof(Object).Assembly }.Concat(AppDomain.CurrentDomain.GetAssemblies()))
            {
                Type[] all;
                try { all = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types; }
                foreach (Type t in all)
                    if (t != null && (t.FullName == name || t.Name == name) && !t.IsAbstract && !t.IsInterface) { found = t; break; }
                if (found != null) break;
            }
            return types[name] = found;
        }

        /// <summary>Sets a public (or else private) field or property of the same name from a JSON value.</summary>
        internal static void SetMember(object o, string name, JsonElement v, PrefabReader reader, AssetBundle bundle)
        {
            const BindingFlags F = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            Type t = o.GetType();
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public) ?? t.GetField(name, F);
            PropertyInfo p = f == null ? (t.GetProperty(name, BindingFlags.Instance | BindingFlags.Public) ?? t.GetProperty(name, F)) : null;
            if (f == null && (p == null || !p.CanWrite)) { Debug.LogError("No member " + name + " on " + t.Name); return; }
            Type mt = f != null ? f.FieldType : p.PropertyType;
            object val = Convert(v, mt, reader, bundle);
            if (f != null) f.SetValue(o, val); else p.SetValue(o, val);
        }

        Object ByPath(string path, Type type)
        {
            Transform t = path.Length == 0 || path == "." ? root.tr : root.tr.Find(path);
            if (t == null) { Debug.LogError("Prefab " + root.name + ": no child " + path); return null; }
            if (type == typeof(GameObject)) return t.go;
            return t.go.GetComponent(type);
        }

        static object Convert(JsonElement v, Type t, PrefabReader reader, AssetBundle bundle)
        {
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt32());
            if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(v.GetDouble(), t);
            if (v.ValueKind == JsonValueKind.Array && (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Vector4) || t == typeof(Color) || t == typeof(Color32) || t == typeof(Quaternion) || t == typeof(Rect)))
            {
                float F(int i, float d) => v.GetArrayLength() > i ? v[i].GetSingle() : d;
                if (t == typeof(Vector2)) return new Vector2(F(0, 0), F(1, 0));
                if (t == typeof(Vector3)) return new Vector3(F(0, 0), F(1, 0), F(2, 0));
                if (t == typeof(Vector4)) return new Vector4(F(0, 0), F(1, 0), F(2, 0), F(3, 0));
                if (t == typeof(Quaternion)) return Quaternion.Euler(F(0, 0), F(1, 0), F(2, 0));
                if (t == typeof(Rect)) return new Rect(F(0, 0), F(1, 0), F(2, 0), F(3, 0));
                Color c = new Color(F(0, 1), F(1, 1), F(2, 1), F(3, 1));
                if (t == typeof(Color32)) return (Color32)c;
                return c;
            }
            if (t == typeof(ParticleSystem.MinMaxCurve)) return new ParticleSystem.MinMaxCurve(v.GetSingle());
            if (t == typeof(ParticleSystem.MinMaxGradient)) return new ParticleSystem.MinMaxGradient((Color)Convert(v, typeof(Color), reader, bundle));
            if (t.IsArray)
            {
                Type et = t.GetElementType();
                Array a = Array.CreateInstance(et, v.GetArrayLength());
                int i = 0;
                foreach (JsonElement e in v.EnumerateArray()) a.SetValue(Convert(e, et, reader, bundle), i++);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                Type et = t.GetGenericArguments()[0];
                foreach (JsonElement e in v.EnumerateArray()) l.Add(Convert(e, et, reader, bundle));
                return l;
            }
            if (reader != null && v.ValueKind == JsonValueKind.String && (typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject)))
                return reader.ByPath(v.GetString(), t);
            if (typeof(Object).IsAssignableFrom(t) && v.ValueKind == JsonValueKind.String)
            {
                string n = v.GetString();
                Object found = bundle?.Find(n, t);
                if (found != null) return found;
                Object o = (Object)Activator.CreateInstance(t == typeof(Object) ? typeof(Sprite) : t, true);
                o.name = n;
                return o;
            }
            if (v.ValueKind == JsonValueKind.Object)
            {
                object o = Activator.CreateInstance(t, true);
                foreach (JsonProperty p in v.EnumerateObject()) SetMember(o, p.Name, p.Value, reader, bundle);
                return o;
            }
            if (v.ValueKind == JsonValueKind.Number && (t == typeof(object))) return v.GetDouble();
            throw new FormatException("Cannot read " + v.GetRawText() + " as " + t.Name);
        }
    }
}
