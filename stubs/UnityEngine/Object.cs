// Stand-in for the Unity engine (not rebuilt): Object, GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int nextId = 1;
        int id = nextId++;
        string objName = "";
        internal bool destroyed;

        public virtual string name { get { return objName; } set { objName = value; } }
        public int GetInstanceID() { return id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
            if ((object)a == null || (object)b == null) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }

        public static void Destroy(Object o) { if (o != null) Engine.pendingDestroy.Add(o); }
        public static void DestroyImmediate(Object o) { Engine.DestroyNow(o); }
        public static void DontDestroyOnLoad(Object o)
        {
            GameObject g = o as GameObject ?? (o is Component ? ((Component)o).gameObject : null);
            if (g != null) g.transform.root.gameObject.keep = true;
        }

        public static Object Instantiate(Object original)
        {
            GameObject g = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (g != null) return Clone(original, g, g.transform.position, g.transform.rotation);
            // Given null, this line throws a NullReferenceException, while Unity's Instantiate
            // throws an ArgumentException for a null original.
            Object o = (Object)original.MemberwiseClone();
            o.id = nextId++;
            o.name = original.name + "(Clone)";
            return o;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject g = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            return g != null ? Clone(original, g, position, rotation) : Instantiate(original);
        }

        static Object Clone(Object original, GameObject g, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<Component[]>();
            GameObject copy = CloneTree(g, null, map, pairs);
            copy.name = g.name + "(Clone)";
            copy.transform.lp = position;
            copy.transform.lr = rotation;
            foreach (Component[] p in pairs)
            {
                if (p[0] is Behaviour) p[1].isEnabled = p[0].isEnabled;
                if (!(p[0] is Transform)) CopyFields(p[0], p[1], p[0].GetType(), map);
            }
            foreach (Component[] p in pairs) Engine.Sync(p[1]);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<Component[]> pairs)
        {
            var g = new GameObject(src.name);
            g.tag = src.tag;
            g.layer = src.layer;
            g.active = src.active;
            map[src] = g;
            foreach (Component c in src.comps)
            {
                Component d = c is Transform ? g.transform : g.AddInternal(c.GetType());
                map[c] = d;
                pairs.Add(new Component[] { c, d });
            }
            Transform st = src.transform, dt = g.transform;
            dt.lp = st.lp; dt.lr = st.lr; dt.ls = st.ls;
            if (parent != null) { dt.par = parent; parent.kids.Add(dt); }
            foreach (Transform k in st.kids.ToArray()) CloneTree(k.gameObject, dt, map, pairs);
            return g;
        }

        static bool Core(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(GameObject) || t == typeof(Transform);
        }

        static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && !Core(t); t = t.BaseType)
            {
                bool stub = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!stub && ((!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) || f.IsDefined(typeof(NonSerializedAttribute), false)
                        || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType))) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
                }
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string) return v;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum) return v;
            object done;
            if (v is Object) return map.TryGetValue(v, out done) ? done : v;
            if (t.IsValueType)
            {
                if (Framework(t)) return v;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.FieldType.IsPrimitive) f.SetValue(v, CopyValue(f.GetValue(v), map));
                return v;
            }
            if (map.TryGetValue(v, out done)) return done;
            if (v is Array)
            {
                var a = (Array)v;
                var n = (Array)a.Clone();
                map[v] = n;
                if (a.Rank == 1 && !t.GetElementType().IsPrimitive)
                    for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                map[v] = l;
                foreach (object e in (IList)v) l.Add(CopyValue(e, map));
                return l;
            }
            // Framework objects other than arrays and lists, such as a dictionary held in a copied
            // field, are shared between original and copy here, while Unity does not serialize
            // dictionaries and leaves the copy's field at its initializer value.
            if (Framework(t) || v is Delegate) return v;
            object c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            map[v] = c;
            CopyFields(v, c, t, map);
            return c;
        }

        static bool Framework(Type t)
        {
            string n = t.Assembly.GetName().Name;
            return n == "System.Private.CoreLib" || n.StartsWith("System") || n.StartsWith("Microsoft") || n == "netstandard";
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var r = new List<T>();
            if (typeof(T) == typeof(GameObject) || typeof(T) == typeof(Object))
                foreach (GameObject g in Engine.objects) if (g.live && g is T) r.Add((T)(Object)g);
            foreach (Component c in Engine.ActiveComponents<Component>()) if (c is T) r.Add((T)(Object)c);
            return r.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> comps = new List<Component>();
        internal bool active = true, keep, prefab;
        Transform tr;

        public GameObject(string name)
        {
            this.name = name;
            Engine.objects.Add(this);
            tr = (Transform)AddInternal(typeof(Transform));
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { for (Transform t = tr; t != null; t = t.par) if (!t.gameObject.active) return false; return true; }
        }
        internal bool live
        {
            get
            {
                if (destroyed) return false;
                for (Transform t = tr; ; t = t.par)
                {
                    if (!t.gameObject.active) return false;
                    if (t.par == null) return !t.gameObject.prefab;
                }
            }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Engine.version++;
            Engine.SyncTree(this);
        }

        internal Component AddInternal(Type t)
        {
            var c = (Component)Activator.CreateInstance(t, true);
            Engine.version++;
            c.go = this;
            c.msgs = Engine.LoopMethods(t);
            comps.Add(c);
            Engine.components.Add(c);
            Engine.toStart.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type t)
        {
            Component c = AddInternal(t);
            Engine.Sync(c);
            return c;
        }

        public Component GetComponent(Type t)
        {
            foreach (Component c in comps) if (!c.destroyed && t.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
        public T GetComponentInChildren<T>() where T : Component
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : null;
        }
        public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            var r = new List<T>();
            if (includeInactive || activeInHierarchy) Collect(this, r, includeInactive);
            return r.ToArray();
        }
        static void Collect<T>(GameObject g, List<T> r, bool inactive) where T : Component
        {
            foreach (Component c in g.comps) if (!c.destroyed && c is T) r.Add((T)c);
            foreach (Transform k in g.tr.kids) if (inactive || k.gameObject.active) Collect(k.gameObject, r, inactive);
        }

        public static GameObject Find(string name)
        {
            // Only an exact match on the object's own name is found here; Unity's GameObject.Find
            // also accepts a hierarchy path, with parent and child names joined by a slash.
            foreach (GameObject g in Engine.objects) if (g.name == name && g.live) return g;
            return null;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!activeInHierarchy) return;
            bool found = false;
            foreach (Component c in comps.ToArray())
                if (!c.destroyed) found |= Engine.Invoke(c, methodName, new object[] { value });
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var g = new GameObject(type.ToString());
            g.AddComponent<MeshFilter>();
            g.AddComponent<Renderer>();
            // Every primitive gets a plain Renderer and a unit BoxCollider whatever its type,
            // unlike Unity, which adds a MeshRenderer and a collider matching the shape, such as a
            // SphereCollider for a sphere.
            g.AddComponent<BoxCollider>().size = Vector3.one;
            return g;
        }

        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, started, onEnabled;
        internal MethodInfo[] msgs;
        internal virtual bool isEnabled { get { return true; } set { } }

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public override string name { get { return go.name; } set { go.name = value; } }

        public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() where T : Component { return go.GetComponentsInChildren<T>(); }

        public Rigidbody rigidbody { get { return go.rigidbody; } }
        public Collider collider { get { return go.collider; } }
        public Renderer renderer { get { return go.renderer; } }
        public ParticleEmitter particleEmitter { get { return go.particleEmitter; } }
    }

    public class Behaviour : Component
    {
        bool on = true;
        internal override bool isEnabled { get { return on; } set { on = value; } }
        public bool enabled
        {
            get { return on; }
            set { if (on == value) return; on = value; Engine.Sync(this); }
        }
    }

    public class MonoBehaviour : Behaviour { }
}
