// Stands in for UnityEngine.Object, GameObject, Component and Behaviour: the object tree, components, Instantiate, Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal string m_Name = "";
        [NonSerialized] internal bool destroyed;

        public string name
        {
            get => this is Component c && c.go != null ? c.go.m_Name : m_Name;
            set { if (this is Component c && c.go != null) c.go.m_Name = value; else m_Name = value; }
        }

        static bool Dead(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object o) => o == null ? destroyed : o is Object x && this == x;
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static Object Instantiate(Object original) => Serial.Clone(original, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Serial.Clone(original, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Serial.Clone(original, null, null);
        public static void Destroy(Object obj) => Player.Destroy(obj, 0);
        public static void Destroy(Object obj, float t) => Player.Destroy(obj, t);
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.go;
            if (go != null) go.kept = true;
        }
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Player.objects.ToArray())
                if (go.live) foreach (Component c in go.components) if (c is T t) return t;
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, live, kept, asset, placeholder;
        // Scripts a prefab JSON gives as null: the object doesn't carry them, so GetComponent doesn't add them.
        internal HashSet<Type> absent;
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, false) { Player.Refresh(this); }
        internal GameObject(string name, bool rect, bool asset)
        {
            m_Name = name;
            this.asset = asset;
            components.Add(rect ? new RectTransform() : new Transform());
            components[0].go = this;
            if (!asset) Player.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        internal bool InTree => active && (transform.parent == null || transform.parent.go.InTree);

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Player.Refresh(this);
        }

        public bool CompareTag(string t) => tag == t;
        public T AddComponent<T>() where T : Component => (T)Player.Add(this, typeof(T));
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T GetComponentInChildren<T>() => (T)(object)(Search(typeof(T), true).FirstOrDefault() ?? (placeholder ? GetComponent(typeof(T)) : null));
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Search(typeof(T), !includeInactive).Cast<T>().ToArray();

        internal Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            // On a placeholder, asking for a script type it lacks adds one, unlike Unity, where
            // GetComponent never adds a component and returns null.
            if (placeholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && absent?.Contains(type) != true) return Player.Add(this, type);
            return null;
        }

        internal IEnumerable<Component> Search(Type type, bool activeOnly)
        {
            if (activeOnly && !InTree) yield break;
            foreach (Component c in components.ToArray()) if (type.IsInstanceOfType(c)) yield return c;
            foreach (Transform ch in transform.children.ToArray())
                foreach (Component c in ch.go.Search(type, activeOnly)) yield return c;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null);
        public void SendMessage(string methodName, object value)
        {
            if (!live) return;
            bool found = false;
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
            {
                MethodInfo m = Player.Method(b.GetType(), methodName, 1) ?? Player.Method(b.GetType(), methodName, 0);
                if (m == null) continue;
                found = true;
                Player.Invoke(b, m, m.GetParameters().Length == 1 ? new[] { value } : null);
            }
            if (!found) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            string[] path = name.Trim('/').Split('/');
            foreach (GameObject go in Player.objects.ToArray())
            {
                if (!go.live || go.destroyed) continue;
                Transform t = go.transform;
                int i = path.Length - 1;
                while (i >= 0 && t != null && t.go.m_Name == path[i]) { t = t.parent; i--; }
                if (i < 0 && (!name.StartsWith("/") || t == null)) return go;
            }
            return null;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go != null ? go.transform : this as Transform;
        public bool CompareTag(string tag) => go.CompareTag(tag);
        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
                foreach (Component c in t.go.components) if (c is T found) return found;
            return default;
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set { if (m_Enabled != value) { m_Enabled = value; if (this is MonoBehaviour b) Player.EnabledChanged(b); } }
        }
    }

    // Unity's serialization rules, used by Instantiate, the placeholder wiring and the JSON readers.
    internal static class Serial
    {
        static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
        static readonly HashSet<Type> filling = new HashSet<Type>();

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        internal static bool CanSerialize(Type t) =>
            t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) ||
            (t.IsArray ? t.GetArrayRank() == 1 && CanSerialize(t.GetElementType()) :
             IsList(t) ? CanSerialize(t.GetGenericArguments()[0]) :
             t.IsClass && (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsAbstract && !t.IsGenericType && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t));

        // The serialized fields of a type: engine fields unless [NonSerialized]; script fields public or [SerializeField].
        internal static FieldInfo[] Fields(Type type)
        {
            lock (fields)
            {
                if (fields.TryGetValue(type, out FieldInfo[] found)) return found;
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly && CanSerialize(f.FieldType) &&
                            (Player.IsEngine(t) || f.IsPublic || f.IsDefined(typeof(SerializeField))))
                            list.Add(f);
                return fields[type] = list.ToArray();
            }
        }

        internal static object New(Type t) =>
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        // A serialized value as Unity's serialization copies it: references inside the copied tree re-pointed, null
        // strings, lists, arrays and [Serializable] objects made empty.
        internal static object Copy(object v, Type t, Dictionary<Object, Object> map, int depth)
        {
            if (typeof(Object).IsAssignableFrom(t)) return v is Object o && map != null && map.TryGetValue(o, out Object m) ? m : v;
            if (t.IsValueType) return v;
            if (t == typeof(string)) return v ?? "";
            if (depth > 7) return null;
            if (t.IsArray)
            {
                Array a = (Array)v;
                Array n = Array.CreateInstance(t.GetElementType(), a?.Length ?? 0);
                for (int i = 0; i < n.Length; i++) n.SetValue(Copy(a.GetValue(i), t.GetElementType(), map, depth + 1), i);
                return n;
            }
            if (IsList(t))
            {
                IList n = (IList)Activator.CreateInstance(t);
                if (v != null) foreach (object x in (IList)v) n.Add(Copy(x, t.GetGenericArguments()[0], map, depth + 1));
                return n;
            }
            object copy = New(t);
            CopyFields(v ?? copy, copy, map, depth + 1);
            return copy;
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), f.FieldType, map, depth));
        }

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.go;
            if (src == null)
            {
                Object asset = (Object)New(original.GetType());
                CopyFields(original, asset, null, 0);
                asset.m_Name = original.name + "(Clone)";
                return asset;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(src, null, map);
            foreach (KeyValuePair<Object, Object> kv in map.ToArray())
                if (kv.Key is Component c) CopyFields(c, kv.Value, map, 0);
            root.m_Name = src.m_Name + "(Clone)";
            if (position.HasValue) root.transform.position = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;
            Player.Refresh(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.m_Name, src.transform is RectTransform, false) { active = src.active, tag = src.tag, placeholder = src.placeholder, absent = src.absent };
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.Attach(parent);
            foreach (Component c in src.components.Skip(1))
            {
                Component n = (Component)New(c.GetType());
                n.go = go;
                go.components.Add(n);
                if (n is MonoBehaviour b) Player.behaviours.Add(b);
                map[c] = n;
            }
            foreach (Transform ch in src.transform.children) CloneTree(ch.go, go.transform, map);
            return go;
        }

        // The wiring a prefab would carry: null serialized object fields of a script on a placeholder get placeholder
        // children named after the field; other null serialized fields are made empty as serialization would.
        internal static void Fill(Component c, List<string> unset = null)
        {
            Type type = c.GetType();
            if (Player.IsEngine(type) || !filling.Add(type)) return;
            try
            {
                foreach (FieldInfo f in Fields(type))
                {
                    if (Player.IsEngine(f.DeclaringType) || f.GetValue(c) != null || unset?.Contains(f.Name) == true) continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(GameObject)) f.SetValue(c, c.transform.Find(f.Name).go);
                    else if (typeof(Component).IsAssignableFrom(ft)) { if (!filling.Contains(ft)) f.SetValue(c, c.transform.Find(f.Name).go.GetComponent(ft)); }
                }
                Normalize(c);
            }
            finally { filling.Remove(type); }
        }

        internal static void Normalize(object o)
        {
            foreach (FieldInfo f in Fields(o.GetType()))
                if (!Player.IsEngine(f.DeclaringType) && !typeof(Object).IsAssignableFrom(f.FieldType) && f.GetValue(o) == null) f.SetValue(o, Copy(null, f.FieldType, null, 0));
        }
    }
}
