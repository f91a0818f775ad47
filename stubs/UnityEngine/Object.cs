// Stand-in for UnityEngine (Unity's engine, not rebuilt here): the object model. Object (names, destroyed
// objects compare equal to null), GameObject (components, active state, layer), Component, Behaviour,
// MonoBehaviour (lifecycle messages found by name, Invoke, coroutines), ScriptableObject and TextAsset.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Type = System.Type;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Host")]

namespace UnityEngine
{
    public class Object
    {
        string m_name;
        internal bool destroyed;

        public string name
        {
            get { return this is Component c ? c.gameObject.m_name : m_name; }
            set { if (this is Component c) c.gameObject.m_name = value; else m_name = value; }
        }

        public static implicit operator bool(Object exists) => !ReferenceEquals(exists, null) && !exists.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = !a, bn = !b;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        // Unity destroys at the end of the frame; from then on the object compares equal to null.
        public static void Destroy(Object obj)
        {
            if (obj) PlayerLoop.destroyQueue.Add(obj);
        }

        /// <summary>
        /// This does nothing here, whereas Unity keeps the target alive when a new scene is loaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        /// <summary>
        /// A null original ends in a NullReferenceException inside Cloner.Clone, where Unity throws
        /// an ArgumentException saying the object to instantiate is null.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original);

        public static Object FindObjectOfType(Type type) => FindAll(type).FirstOrDefault();
        public static T FindObjectOfType<T>() where T : Object => (T)FindAll(typeof(T)).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindAll(typeof(T)).Cast<T>().ToArray();

        static IEnumerable<Object> FindAll(Type type)
        {
            foreach (GameObject go in PlayerLoop.gameObjects.ToArray())
            {
                if (!go || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.components.ToArray())
                    if (type.IsInstanceOfType(c)) yield return c;
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        bool m_active = true;

        /// <summary>
        /// Any int is stored here, whereas Unity reports an error for a layer outside 0 to 31 and
        /// keeps the object in one of those layers. Any string is also stored as the tag, whereas
        /// Unity throws for a tag that is not defined in the project.
        /// </summary>
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }

        // Unity's form: a RectTransform among the types makes the object a UI object.
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            tr = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(tr);
            PlayerLoop.gameObjects.Add(this);
            foreach (Type t in components)
                if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }

        public GameObject gameObject => this;
        public Transform transform => tr;
        public bool activeSelf => m_active;
        public bool activeInHierarchy => m_active && (tr.parent == null || tr.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_active == value) return;
            bool was = activeInHierarchy;
            m_active = value;
            PlayerLoop.ActiveChanged(this, was);
        }

        internal void SetActiveSilently() { m_active = true; }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (tr is RectTransform) return tr;
                var rt = new RectTransform();
                rt.TakeOver(tr);
                components[components.IndexOf(tr)] = rt;
                rt.go = this;
                tr = rt;
                return rt;
            }
            var c = (Component)New(type);
            Attach(c);
            if (c is MonoBehaviour mb) PlayerLoop.Created(mb);
            return c;
        }

        // A script's constructor: the parameterless one, else one whose parameters all have defaults.
        internal static object New(Type type)
        {
            ConstructorInfo ctor = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .OrderBy(c => c.GetParameters().Length).FirstOrDefault(c => c.GetParameters().All(p => p.IsOptional));
            return ctor != null ? ctor.Invoke(ctor.GetParameters().Select(p => p.DefaultValue).ToArray())
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && c);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => components.Where(c => c is T && c).Cast<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T GetComponentInParent<T>()
        {
            for (Transform t = tr; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent(typeof(T)) is Component c) return (T)(object)c;
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.tr.children.ToArray()) Collect(child.gameObject, includeInactive, list);
        }

        // The active object of that name (a path "A/B" goes down from a root), as Unity's GameObject.Find.
        public static GameObject Find(string name)
        {
            string[] path = name.Split('/');
            foreach (GameObject go in PlayerLoop.gameObjects.ToArray())
            {
                if (!go || !go.activeInHierarchy || go.name != path[path.Length - 1]) continue;
                Transform t = go.tr;
                int i = path.Length - 1;
                while (i > 0 && t.parent != null && t.parent.name == path[i - 1]) { t = t.parent; i--; }
                if (i == 0) return go;
            }
            return null;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null);

        public void SendMessage(string methodName, object value)
        {
            if (!activeInHierarchy) return;
            foreach (var mb in components.OfType<MonoBehaviour>().ToArray())
                if (mb) PlayerLoop.Call(mb, methodName, value);
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go.tr;
        public string tag { get => go.tag; set => go.tag = value; }

        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public void SendMessage(string methodName) => go.SendMessage(methodName, null);
        public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (this is MonoBehaviour mb && mb.awoken && go.activeInHierarchy)
                    PlayerLoop.Message(mb, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled => m_enabled && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine);
        public void StopAllCoroutines() => PlayerLoop.StopCoroutines(this);

        public void Invoke(string methodName, float time) => PlayerLoop.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => PlayerLoop.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => PlayerLoop.invokes.RemoveAll(i => i.owner == this);
        public void CancelInvoke(string methodName) => PlayerLoop.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// This only constructs the instance, whereas Unity's CreateInstance also runs the new
        /// object's Awake and OnEnable.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)GameObject.New(typeof(T));
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public override string ToString() => text;
    }

    // Instantiate: copies a hierarchy as Unity does. Serialized fields (public or [SerializeField], not static,
    // not [NonSerialized]) are copied; [Serializable] values, arrays and lists deep-copied; references to
    // objects inside the copied hierarchy point at the copies. Other fields keep the constructor's values.
    // The copy is a root object at the original's world position and rotation.
    static class Cloner
    {
        public static Object Clone(Object original)
        {
            GameObject root = original is Component oc ? oc.gameObject : original as GameObject;
            if (root == null)
            {
                var copy = (Object)GameObject.New(original.GetType());
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject rootCopy = CopyObjects(root, null, map);
            rootCopy.name = root.name + "(Clone)";
            rootCopy.transform.position = root.transform.position;
            rootCopy.transform.rotation = root.transform.rotation;
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
            if (rootCopy.activeInHierarchy) PlayerLoop.ActiveChanged(rootCopy, false);
            return map[original];
        }

        static GameObject CopyObjects(GameObject go, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(go.name, go.tr is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            copy.SetActive(false);
            copy.layer = go.layer;
            copy.tag = go.tag;
            map[go] = copy;
            map[go.tr] = copy.tr;
            copy.tr.CopyPose(go.tr);
            if (parent != null) copy.tr.SetParent(parent, false);
            foreach (Component c in go.components)
            {
                if (c is Transform) continue;
                var cc = (Component)GameObject.New(c.GetType());
                copy.Attach(cc);
                if (cc is MonoBehaviour mb)
                {
                    mb.enabled = ((MonoBehaviour)c).enabled;
                    PlayerLoop.Created(mb);
                }
                else if (cc is Behaviour b) b.enabled = ((Behaviour)c).enabled;
                map[c] = cc;
            }
            foreach (Transform child in go.tr.children.ToArray()) CopyObjects(child.gameObject, copy.tr, map);
            // Set the active flag without messages; the caller runs Awake/OnEnable on the whole copy.
            if (go.activeSelf) copy.SetActiveSilently();
            return copy;
        }

        static readonly Type[] s_bookkeeping = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject) };

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object) && !s_bookkeeping.Contains(t); t = t.BaseType)
            {
                bool engine = IsEngine(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (engine || JsonUtility.IsSerialized(f)) f.SetValue(to, Copy(f.GetValue(from), map, engine));
            }
        }

        static bool IsEngine(Type t) => t.Namespace != null && t.Namespace.StartsWith("UnityEngine");

        static object Copy(object value, Dictionary<Object, Object> map, bool engine)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object c) ? c : o;
                case string _: return value;
                case System.Array a:
                    var arr = System.Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Copy(a.GetValue(i), map, engine), i);
                    return arr;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var l = (IList)System.Activator.CreateInstance(value.GetType());
                    foreach (object item in list) l.Add(Copy(item, map, engine));
                    return l;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || typeof(System.Delegate).IsAssignableFrom(t) || (t.Namespace ?? "").StartsWith("System")) return value;
            if (IsEngine(t) ? t.IsValueType : !t.IsDefined(typeof(System.SerializableAttribute), false)) return value;
            // A serializable class or struct (also AnimationCurve, UnityEvent): a new instance, fields copied.
            object copy = t.IsValueType ? value : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            if (!t.IsValueType && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                copy = System.Activator.CreateInstance(t, true);
            CopyFields(value, copy, map);
            return copy;
        }
    }
}
