// Stand-in for Unity's UnityEngine.Resources, TextAsset, AssetBundle and ResourceRequest/AssetBundleRequest
// (engine host, not rebuilt). Everything is read from the assets folder (EngineHost.Init; "Assets/" prefixes in
// the asked path are dropped): a TextAsset is the file itself (the path as is, or with .json/.txt/.bytes/...);
// a GameObject is a prefab file "<path>.prefab" in the format of the project's prefab text files, one entry a
// line ('#' a comment): "Type" a root component; "field: Type ..." a child named field with those components
// bound to that serialized field of the first root component having it; "a/b: ..." field b of what a is bound
// to; "field[N]: ..." N such children for an array or List; "field = Some/Path" a template (that prefab or
// asset; its component for a component field); "field = ." the object the line is on (its own component);
// "field = \"text\"" a plain value; "field = /Child/Grand" that object of this file (an earlier line made it;
// "list[N] = /A, /B, ..." one each);
// "Type#N/field = value" a field of the root's N-th (from 0) component of a type listed more than once;
// "field = null" a reference left empty; "field = inactive" (or "/Child = inactive") an object that starts
// inactive; "/Child/Grand: Type ..." a child by name (in line order), "/Child/list[N]: ..." a list field of its
// components (then "/Child/list/field = ..."). Serialized reference fields that no line
// names get a blank placeholder (a child object for a component or GameObject field). A data asset with an
// "<path>.atlas" file (one sprite name a line) gets those sprites in its Sprite array, one with an "<path>.asset"
// file ("field = value" lines) those serialized fields;
// other assets (sprites, textures, clips, materials ...) are blank placeholder objects. A missing prefab or
// text file gives null, as Unity does.
// "/Child/field = value" sets a field of that child's components ("/Child/localPosition = x,y" where it is placed
// in its parent, "/Child/layer = Name" the layer it is on); a UnityEvent field's value ("button/m_OnClick = Method") is its editor-wired calls
// (UnityEngine/Core/Events.cs). "field[i]/member ..." is a line about the i-th element that "field[N]" made (a
// [Serializable] struct's member too); "field = /Child/Path" the object at that path in the prefab (its component of
// the field's type), whose fields later "field/member" lines set.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text
        {
            get
            {
                // A UTF-8 byte order mark is not part of the text.
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        public static Object Load(string path) { return AssetStore.Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)AssetStore.Load(path, typeof(T)); }
        public static AsyncOperation UnloadUnusedAssets() { AsyncOperation op = new AsyncOperation(); op.Complete(); return op; }
    }

    /// <summary>A bundle file (its content is not read: the assets it names come from the assets folder).</summary>
    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            return Open(Path.GetFileNameWithoutExtension(path));
        }
        internal static AssetBundle Open(string name)
        {
            AssetBundle existing = s_Loaded.FirstOrDefault(b => b.name == name);
            if (existing != null) { Debug.LogError("The AssetBundle '" + name + "' can't be loaded because another AssetBundle with the same files is already loaded."); return null; }
            AssetBundle ab = new AssetBundle();
            ab.name = name;
            s_Loaded.Add(ab);
            return ab;
        }
        public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles() { return s_Loaded.ToArray(); }

        public T LoadAsset<T>(string name) where T : Object { return (T)AssetStore.Load(name, typeof(T)); }
        public void Unload(bool unloadAllLoadedObjects) { s_Loaded.Remove(this); DestroyNow(); }
    }

    /// <summary>Finds and builds assets from the assets folder, one instance per path and type.</summary>
    internal static class AssetStore
    {
        static readonly string[] s_TextExtensions = { ".json", ".txt", ".bytes", ".csv", ".xml", ".js", ".lua" };
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static string s_IndexedDir;
        static List<string> s_Index;

        /// <summary>Forgets loaded assets and the file list (a new assets folder, or files added).</summary>
        internal static void Reset() { s_Cache.Clear(); s_Index = null; Prefabs.ForgetTypes(); }

        internal static Object Load(string path, Type type)
        {
            if (string.IsNullOrEmpty(path)) return null;
            if (type == null) type = typeof(Object);
            string key = type.FullName + "|" + path;
            Object cached;
            if (s_Cache.TryGetValue(key, out cached) && cached) return cached;
            Object asset = Create(Normalize(path), type);
            if (asset != null) s_Cache[key] = asset;
            return asset;
        }

        static string Normalize(string path)
        {
            path = path.Replace('\\', '/').TrimStart('/');
            if (path.StartsWith("Assets/", StringComparison.OrdinalIgnoreCase)) path = path.Substring(7);
            return path;
        }

        static Object Create(string path, Type type)
        {
            string name = Path.GetFileNameWithoutExtension(path);
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                string prefab = Find(path, new[] { ".prefab" });
                if (prefab != null) return Prefabs.BuildAsset(name, File.ReadAllLines(prefab));
                if (type == typeof(GameObject)) return null;
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                string file = Find(path, s_TextExtensions);
                if (file == null) return null;
                TextAsset ta = new TextAsset(File.ReadAllBytes(file));
                ta.name = name;
                return ta;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = (GameObject)Create(path, typeof(GameObject));
                return go != null ? go.GetComponent(type) : null;
            }
            string data = typeof(ScriptableObject).IsAssignableFrom(type) ? Find(path, new[] { ".asset" }) : null;
            if (data != null) return Prefabs.BuildData(type, name, File.ReadAllLines(data));
            string atlas = typeof(ScriptableObject).IsAssignableFrom(type) ? Find(path, new[] { ".atlas" }) : null;
            if (atlas != null) return Prefabs.BuildAtlas(type, name, File.ReadAllLines(atlas));
            return Prefabs.Placeholder(type, name);
        }

        /// <summary>The file for a path: as given, with one of the extensions, under Resources/, or any file
        /// of the assets folder whose path ends with it.</summary>
        static string Find(string path, string[] extensions)
        {
            string root = EngineHost.AssetsDir;
            string ext = Path.GetExtension(path);
            bool hasExt = ext.Length > 0 && extensions.Contains(ext, StringComparer.OrdinalIgnoreCase);
            foreach (string dir in new[] { root, Path.Combine(root, "Resources") })
            {
                string full = Path.Combine(dir, path);
                if (hasExt && File.Exists(full)) return full;
                foreach (string e in extensions) if (File.Exists(full + e)) return full + e;
            }
            List<string> index = Index(root);
            string tail = "/" + path.ToLowerInvariant();
            foreach (string rel in index)
            {
                string lower = "/" + rel.ToLowerInvariant();
                if (hasExt && lower.EndsWith(tail)) return Path.Combine(root, rel);
                foreach (string e in extensions) if (lower.EndsWith(tail + e)) return Path.Combine(root, rel);
            }
            return null;
        }

        static List<string> Index(string root)
        {
            if (s_Index != null && s_IndexedDir == root) return s_Index;
            s_IndexedDir = root;
            s_Index = Directory.Exists(root)
                ? Directory.GetFiles(root, "*", SearchOption.AllDirectories).Select(f => Path.GetRelativePath(root, f).Replace('\\', '/')).OrderBy(f => f, StringComparer.Ordinal).ToList()
                : new List<string>();
            return s_Index;
        }
    }

    /// <summary>Builds objects from component type names and fills serialized references with placeholders.</summary>
    internal static class Prefabs
    {
        const int MaxDepth = 3;

        internal static GameObject BuildAsset(string name, IEnumerable<string> lines)
        {
            GameObject go = Build(name, lines, false);
            go.m_IsAsset = true;
            return go;
        }

        internal static GameObject Build(string name, IEnumerable<string> lines, bool live)
        {
            var types = new List<Type>();
            var entries = new List<string>();
            bool rect = false, plain = false;
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#") || line.StartsWith("//")) continue;
                if (line.StartsWith("/") || line.IndexOfAny(new[] { ':', '=' }) >= 0) { entries.Add(line); continue; }
                if (line == "RectTransform" || line == "UnityEngine.RectTransform") { rect = true; continue; }
                if (line == "Transform" || line == "UnityEngine.Transform") { plain = true; continue; }
                Type t = ResolveType(line);
                if (t == null) { Debug.LogError("Prefab '" + name + "': no component type named '" + line + "'"); continue; }
                types.Add(t);
            }
            if (!plain && types.Any(IsUiType)) rect = true;
            GameObject go = new GameObject(name, rect, false);
            foreach (Type t in types) go.AddComponentSilently(t);
            var bound = new Dictionary<string, List<Bound>>();
            s_Building++;
            foreach (string entry in entries)
            {
                try { Apply(go, entry, bound); }
                catch (Exception e) { Debug.LogError("Prefab '" + name + "', line '" + entry + "': " + e.Message); }
            }
            int budget = 400;
            foreach (Component c in go.Walk(true).SelectMany(g => g.m_Components).ToArray())
                if (!(c is Transform)) Fill(c, 0, ref budget);
            // A template prefab built inside this one (nested) leaves the outer file's "= null" fields in place.
            if (--s_Building == 0) s_LeftEmpty.Clear();
            if (live)
            {
                EngineHost.AddRoot(go);
                // In a scene being built, Awake/OnEnable wait until all of the scene's objects exist (as Unity).
                if (SceneManagement.SceneManager.s_Building != null) SceneManagement.SceneManager.s_Building.Add(go);
                else go.ActivateTree();
            }
            return go;
        }

        /// <summary>What a field path is bound to: a component, object or [Serializable] value, and the object
        /// that holds it (parent of the children made for its own fields).</summary>
        /// <summary>The fields a prefab file leaves empty ("field = null") while it is built.</summary>
        static readonly HashSet<(object, FieldInfo)> s_LeftEmpty = new HashSet<(object, FieldInfo)>();
        static int s_Building;

        sealed class Bound
        {
            public object Value;
            public GameObject Host;
            /// <summary>Stores a changed struct element back into its array or list.</summary>
            public Action<object> WriteBack;
            public Bound(object value, GameObject host) { Value = value; Host = host; }
        }

        /// <summary>One entry line: "field: Types", "a/b: Types", "field[N]: Types", "field = Path", "field = \"text\"",
        /// "/Child/Grand: Types".</summary>
        static void Apply(GameObject root, string line, Dictionary<string, List<Bound>> bound)
        {
            int eq = line.IndexOf('='), colon = line.IndexOf(':');
            bool assign = eq >= 0 && (colon < 0 || eq < colon);
            string lhs = line.Substring(0, assign ? eq : colon >= 0 ? colon : line.Length).Trim();
            string rhs = assign ? line.Substring(eq + 1).Trim() : colon >= 0 ? line.Substring(colon + 1).Trim() : "";
            Type[] types = assign ? new Type[0] : rhs.Split(new[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(n => ResolveType(n) ?? throw new Exception("no component type named '" + n + "'")).ToArray();
            List<Bound> owners = null;
            if (assign && rhs == "inactive")
            {
                // An object the designer left inactive: a "/Child" path, or what a field line made.
                if (lhs.StartsWith("/"))
                {
                    Transform found = root.transform;
                    foreach (string part in lhs.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)) found = found.Find(part);
                    found.gameObject.m_ActiveSelf = false;
                }
                else
                {
                    foreach (Bound b in bound[lhs]) b.Host.m_ActiveSelf = false;
                }
                return;
            }
            string boundKey = null;
            int hash = lhs.IndexOf('#'), slash = lhs.IndexOf('/');
            if (hash > 0 && slash > hash)
            {
                // "Type#N/field = value": a field of the root's N-th (from 0) component of that type (a file may list a type twice).
                Type type = ResolveType(lhs.Substring(0, hash)) ?? throw new Exception("no component type named '" + lhs.Substring(0, hash) + "'");
                owners = new List<Bound> { new Bound(root.GetComponents(type)[int.Parse(lhs.Substring(hash + 1, slash - hash - 1))], root) };
                lhs = lhs.Substring(slash + 1);
            }
            if (lhs.StartsWith("/"))
            {
                // "/Child/field = value": the last name is a serialized field of the child's components;
                // "/Child/list[N]: Types" a list field of them, "/Child/list/field = value" a field of what that made.
                string[] parts = lhs.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                string last = parts[parts.Length - 1], prefix = lhs.Substring(0, lhs.LastIndexOf('/'));
                boundKey = prefix + "/" + (last.IndexOf('[') >= 0 ? last.Substring(0, last.IndexOf('[')) : last);
                if (bound.ContainsKey(prefix))
                {
                    owners = bound[prefix];
                }
                else
                {
                    bool listField = !assign && last.IndexOf('[') >= 0;
                    Transform t = root.transform;
                    for (int p = 0; p < parts.Length - (assign || listField ? 1 : 0); p++)
                        t = t.Find(parts[p]) ?? NewChild(parts[p], t.gameObject, false).transform;
                    if (!listField) foreach (Type type in types) if (t.gameObject.GetComponent(type) == null) t.gameObject.AddComponentSilently(type);
                    if (!assign && !listField) return;
                    owners = new List<Bound> { new Bound(t.gameObject, t.gameObject) };
                }
                lhs = last;
            }
            int count = -1, bracket = lhs.IndexOf('[', lhs.LastIndexOf('/') + 1);
            if (bracket >= 0)
            {
                count = int.Parse(lhs.Substring(bracket + 1, lhs.IndexOf(']', bracket) - bracket - 1));
                lhs = lhs.Substring(0, bracket);
            }
            var made = new List<Bound>();
            foreach (Bound owner in owners ?? Owners(root, lhs, bound))
            {
                string fieldName = lhs.Substring(lhs.LastIndexOf('/') + 1);
                if (assign && fieldName == "localPosition")
                {
                    // Where the designer placed the object in its parent ("x,y" or "x,y,z").
                    float[] xyz = rhs.Trim('"').Split(',').Select(n => float.Parse(n, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                    owner.Host.transform.localPosition = new Vector3(xyz[0], xyz[1], xyz.Length > 2 ? xyz[2] : 0f);
                    continue;
                }
                if (assign && fieldName == "layer")
                {
                    // The layer the designer put the object on, by name.
                    owner.Host.layer = LayerMask.NameToLayer(rhs.Trim('"'));
                    continue;
                }
                object target;
                FieldInfo f = FieldOf(owner, fieldName, out target);
                if (f == null) throw new Exception("no serialized field '" + fieldName + "'");
                if (assign && rhs == "null")
                {
                    // A reference the designer left empty: no placeholder fills it (nor the empty list a new component has).
                    s_LeftEmpty.Add((target, f));
                    f.SetValue(target, null);
                    continue;
                }
                Type ft = f.FieldType;
                bool list = ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>);
                Type et = ft.IsArray ? ft.GetElementType() : list ? ft.GetGenericArguments()[0] : ft;
                var values = new List<object>();
                for (int i = 0; i < Math.Max(count, 1); i++)
                {
                    object v;
                    if (assign && typeof(Events.UnityEventBase).IsAssignableFrom(et)) v = Events.UnityEventBase.WithCalls(f.GetValue(target) ?? Activator.CreateInstance(et, true), rhs.Trim('"'));
                    else if (assign && rhs.StartsWith("/")) v = InPrefab(root, rhs.Split(',')[Math.Min(i, rhs.Split(',').Length - 1)].Trim(), et);
                    else if (assign && rhs == ".") v = et == typeof(GameObject) ? owner.Host : typeof(Transform).IsAssignableFrom(et) ? owner.Host.transform : (object)owner.Host.GetComponent(et);
                    else if (assign) v = Value(rhs, et);
                    else if (typeof(Object).IsAssignableFrom(et)) v = MakeBound(fieldName, owner.Host, et, types);
                    else v = count < 0 && f.GetValue(target) != null ? f.GetValue(target) : Activator.CreateInstance(et, true);
                    values.Add(v);
                    made.Add(new Bound(v, v is Component ? ((Component)v).gameObject : v as GameObject ?? owner.Host));
                }
                if ((ft.IsArray || list) && count < 0) throw new Exception("'" + fieldName + "' is a list: write " + fieldName + "[N]");
                int first = made.Count - values.Count;
                if (ft.IsArray)
                {
                    Array arr = Array.CreateInstance(et, values.Count);
                    for (int i = 0; i < values.Count; i++)
                    {
                        int at = i;
                        arr.SetValue(values[i], i);
                        if (et.IsValueType) made[first + i].WriteBack = v => arr.SetValue(v, at);
                    }
                    f.SetValue(target, arr);
                }
                else if (list)
                {
                    IList l = (IList)Activator.CreateInstance(ft);
                    foreach (object v in values) l.Add(v);
                    for (int i = 0; et.IsValueType && i < values.Count; i++)
                    {
                        int at = i;
                        made[first + i].WriteBack = v => l[at] = v;
                    }
                    f.SetValue(target, l);
                }
                else
                {
                    f.SetValue(target, values[0]);
                    // A [Serializable] struct field ("field/member ..." lines change a copy): stored back.
                    object holder = target;
                    Bound outer = owner;
                    if (et.IsValueType) made[first].WriteBack = v => { f.SetValue(holder, v); if (holder.GetType().IsValueType) outer.WriteBack?.Invoke(holder); };
                }
                // A member of a struct element: the element is a copy, stored back.
                if (target.GetType().IsValueType) owner.WriteBack?.Invoke(target);
            }
            if (!assign || rhs.StartsWith("/")) bound[boundKey ?? lhs] = made;
        }

        /// <summary>The bindings that a field path's last field belongs to: the root's components, or what its
        /// parent path is bound to (bound now as "parent:" when no earlier line did).</summary>
        static List<Bound> Owners(GameObject root, string path, Dictionary<string, List<Bound>> bound)
        {
            int slash = path.LastIndexOf('/');
            if (slash < 0) return new List<Bound> { new Bound(null, root) };
            string parent = path.Substring(0, slash);
            int bracket = parent.IndexOf('[', parent.LastIndexOf('/') + 1);
            if (!bound.ContainsKey(parent) && bracket > 0 && parent.EndsWith("]"))
            {
                // "field[i]/...": the i-th element that "field[N]" made.
                int i = int.Parse(parent.Substring(bracket + 1, parent.Length - bracket - 2));
                bound[parent] = new List<Bound> { bound[parent.Substring(0, bracket)][i] };
            }
            if (!bound.ContainsKey(parent)) Apply(root, parent + ":", bound);
            return bound[parent];
        }

        /// <summary>"/Child/Path": that object of the prefab, or its component of the type.</summary>
        static object InPrefab(GameObject root, string path, Type type)
        {
            Transform t = root.transform;
            foreach (string part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                t = t.Find(part) ?? throw new Exception("no object '" + path + "' in the prefab");
            }
            if (type == typeof(GameObject)) return t.gameObject;
            if (typeof(Transform).IsAssignableFrom(type)) return t;
            return t.GetComponent(type) ?? throw new Exception("'" + path + "' has no " + type.Name);
        }

        /// <summary>The serialized field of that name on the bound value, else on the first component of its
        /// object that has one.</summary>
        static FieldInfo FieldOf(Bound owner, string name, out object target)
        {
            var candidates = new List<object>();
            if (owner.Value != null && !(owner.Value is GameObject)) candidates.Add(owner.Value);
            if (owner.Value == null || owner.Value is GameObject || owner.Value is Component) candidates.AddRange(owner.Host.m_Components.Where(c => !(c is Transform)));
            foreach (object c in candidates)
            {
                FieldInfo f = SerializedFields(c.GetType()).FirstOrDefault(x => x.Name == name);
                if (f != null) { target = c; return f; }
            }
            target = null;
            return null;
        }

        /// <summary>A new child of host named after the field, with the listed components and the field's type.</summary>
        static Object MakeBound(string name, GameObject host, Type type, Type[] types)
        {
            if (type != typeof(GameObject) && type != typeof(Object) && !typeof(Component).IsAssignableFrom(type)) return Placeholder(type, name);
            GameObject child = NewChild(name, host, typeof(RectTransform).IsAssignableFrom(type) || IsUiType(type) || types.Any(IsUiType));
            foreach (Type t in types) child.AddComponentSilently(t);
            if (type == typeof(GameObject) || type == typeof(Object)) return child;
            Component listed = types.Select(t => child.GetComponent(t)).FirstOrDefault(c => type.IsInstanceOfType(c));
            if (listed != null) return listed;
            if (child.GetComponent(type) == null)
            {
                if (type.IsAbstract) throw new Exception("field '" + name + "' needs a component of type " + type.Name);
                child.AddComponentSilently(type);
            }
            return child.GetComponent(type);
        }

        static GameObject NewChild(string name, GameObject parent, bool rect)
        {
            GameObject child = new GameObject(name, rect || parent.transform is RectTransform, false);
            child.transform.SetParentSilently(parent.transform);
            return child;
        }

        /// <summary>"text" (or a plain number, bool, enum name) as a value of the field's type; else a
        /// template: the prefab (or asset) at that Resources path, for a component type its component.</summary>
        static object Value(string text, Type type)
        {
            bool quoted = text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"';
            if (quoted) text = text.Substring(1, text.Length - 2);
            if (typeof(Object).IsAssignableFrom(type) && !quoted)
            {
                bool transform = typeof(Transform).IsAssignableFrom(type);
                Object asset = AssetStore.Load(text, transform ? typeof(GameObject) : type);
                if (asset == null) throw new Exception("no asset '" + text + "' of type " + type.Name);
                return transform ? ((GameObject)asset).transform : asset;
            }
            if (type == typeof(string)) return text;
            if (type.IsEnum) return Enum.Parse(type, text);
            return Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        static bool IsUiType(Type t)
        {
            for (; t != null; t = t.BaseType)
            {
                string ns = t.Namespace ?? "";
                if (ns == "UnityEngine.UI" || ns == "UnityEngine.EventSystems" || ns == "TMPro" || t.Name == "Canvas" || t.Name == "CanvasGroup") return true;
            }
            return false;
        }

        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        internal static void ForgetTypes() { s_Types.Clear(); }

        /// <summary>A type by full name (or by plain name when only one type has it; "Name, Assembly" of that assembly) across the loaded assemblies;
        /// of an assembly loaded more than once (the hot-fix part), the copy loaded last.</summary>
        internal static Type ResolveType(string name)
        {
            Type found;
            if (s_Types.TryGetValue(name, out found)) return found;
            // "Type, Assembly": the type of that assembly (two assemblies may hold the same name).
            int comma = name.IndexOf(',');
            string assembly = comma > 0 ? name.Substring(comma + 1).Trim() : null;
            Type[] all = AppDomain.CurrentDomain.GetAssemblies().Where(a => assembly == null || a.GetName().Name == assembly).SelectMany(SafeTypes).Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract).ToArray();
            string typeName = comma > 0 ? name.Substring(0, comma).Trim() : name;
            found = all.LastOrDefault(t => t.FullName == typeName);
            if (found == null)
            {
                Type[] byName = all.Where(t => t.Name == typeName).ToArray();
                if (byName.Select(t => t.FullName).Distinct().Count() == 1) found = byName.Last();
            }
            if (found != null) s_Types[name] = found;
            return found;
        }

        static IEnumerable<Type> SafeTypes(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        /// <summary>Serialized fields as Unity's serializer sees them: public or [SerializeField], not static/readonly/[NonSerialized].</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) yield return f;
                }
        }

        static void Fill(object target, int depth, ref int budget) { Fill(target, target as Component, depth, true, ref budget); }

        /// <summary>What a new component gets from Unity's serializer without a prefab: no nulls for strings,
        /// arrays, lists and [Serializable] objects (Object references stay null).</summary>
        internal static void InitSerialized(Component c)
        {
            int budget = 50;
            Fill(c, c, 0, false, ref budget);
        }

        /// <summary>Gives null serialized fields what Unity's serializer would: "" for strings, empty arrays and
        /// lists, new [Serializable] objects, and blank placeholders for Object references.</summary>
        static void Fill(object target, Component owner, int depth, bool placeholders, ref int budget)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                Type ft = f.FieldType;
                object current = f.GetValue(target);
                if (ft == typeof(string)) { if (current == null) f.SetValue(target, ""); continue; }
                if (ft.IsArray) { if (current == null && !s_LeftEmpty.Contains((target, f))) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0)); continue; }
                if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                {
                    if (current == null) f.SetValue(target, Activator.CreateInstance(ft));
                    continue;
                }
                if (current != null || depth >= MaxDepth || budget <= 0 || s_LeftEmpty.Contains((target, f))) continue;
                if (!typeof(Object).IsAssignableFrom(ft))
                {
                    if (ft.IsValueType || !Cloner.IsSerializable(ft) || typeof(Events.UnityEventBase).IsAssignableFrom(ft) && ft.IsAbstract) continue;
                    object inner = Activator.CreateInstance(ft, true);
                    budget--;
                    Fill(inner, owner, depth + 1, placeholders, ref budget);
                    f.SetValue(target, inner);
                    continue;
                }
                if (!placeholders) continue;
                Object value = null;
                if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
                {
                    if (ft.IsAbstract && ft != typeof(Component)) continue;
                    // A project component whose own references could not be filled any more is left null, never half made.
                    if (ft.Assembly != typeof(Object).Assembly && typeof(Component).IsAssignableFrom(ft) && depth + 1 >= MaxDepth) continue;
                    // A component's field gets a child of its object; a data asset's field a blank asset object.
                    GameObject child = new GameObject(f.Name, typeof(RectTransform).IsAssignableFrom(ft) || (owner != null && owner.transform is RectTransform) || IsUiType(ft), false);
                    if (owner != null) child.transform.SetParentSilently(owner.transform);
                    else child.m_IsAsset = true;
                    budget--;
                    if (ft == typeof(GameObject)) value = child;
                    else if (typeof(Transform).IsAssignableFrom(ft) || ft == typeof(Component)) value = child.transform;
                    else
                    {
                        Component c = child.AddComponentSilently(ft);
                        value = c;
                        foreach (Component added in child.m_Components.ToArray()) if (!(added is Transform)) Fill(added, depth + 1, ref budget);
                    }
                }
                else
                {
                    value = Placeholder(ft, f.Name);
                    if (value is ScriptableObject) Fill(value, depth + 1, ref budget);
                }
                if (value != null) f.SetValue(target, value);
            }
        }

        /// <summary>A data asset whose serialized fields its "field = value" lines set (e.g. a tile's
        /// `m_DefaultGameObject = RuleTiles/Bush`, the prefab it spawns).</summary>
        internal static Object BuildData(Type type, string name, IEnumerable<string> lines)
        {
            Object asset = Placeholder(type, name);
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.Length == 0 || line.StartsWith("#") || eq < 0) continue;
                FieldInfo f = SerializedFields(type).FirstOrDefault(x => x.Name == line.Substring(0, eq).Trim());
                if (f == null) { Debug.LogError("Asset '" + name + "': no serialized field in '" + line + "'"); continue; }
                f.SetValue(asset, Value(line.Substring(eq + 1).Trim(), f.FieldType));
            }
            return asset;
        }

        /// <summary>A data asset whose Sprite array holds blank sprites of the listed names.</summary>
        internal static Object BuildAtlas(Type type, string name, IEnumerable<string> lines)
        {
            Object atlas = Placeholder(type, name);
            FieldInfo f = SerializedFields(type).FirstOrDefault(x => x.FieldType == typeof(Sprite[]));
            if (f == null) { Debug.LogError("Atlas '" + name + "': " + type.Name + " has no Sprite[] field"); return atlas; }
            f.SetValue(atlas, lines.Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")).Select(l => (Sprite)Placeholder(typeof(Sprite), l)).ToArray());
            return atlas;
        }

        /// <summary>A blank object of an asset type (sprite, texture, clip, material, data asset ...).</summary>
        internal static Object Placeholder(Type type, string name)
        {
            if (type.IsAbstract || type == typeof(Object) || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) return null;
            Object o;
            try
            {
                if (typeof(ScriptableObject).IsAssignableFrom(type)) o = ScriptableObject.CreateInstance(type);
                else o = (Object)Activator.CreateInstance(type, true);
            }
            catch (Exception e) { Debug.LogWarning("No placeholder for " + type.Name + ": " + e.Message); return null; }
            o.name = name;
            return o;
        }
    }
}
