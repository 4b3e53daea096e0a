// Stand-in for the Unity engine's object model (Object, GameObject, Component, Transform,
// Behaviour, MonoBehaviour), which can't be had outside the engine. The life cycle runs in EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_Destroyed;
        string m_Name = string.Empty;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.m_Destroyed;
            bool bNull = ReferenceEquals(b, null) || b.m_Destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o ? this == o : (other == null && m_Destroyed); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name; }

        /// <summary>Deep-copies the original's GameObject tree; references inside the copy point at the copy.</summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : original as GameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = Cloner.CloneTree(source, map);
            Cloner.Remap(map);
            copy.name = source.name + "(Clone)";
            // worldPositionStays is ignored in this stub: the copy keeps the original's
            // localPosition under the new parent, whereas Unity, when it is true, adjusts the
            // local values so the copy keeps the original's world position.
            if (parent != null)
            {
                copy.transform.m_Parent = parent;
                parent.m_Children.Add(copy.transform);
            }
            EngineHost.Register(copy);
            return (T)map[original];
        }

        public static void Destroy(Object obj)
        {
            if (obj == null)
                return;
            // An object that is neither a GameObject nor a Component is marked destroyed at once
            // here, whereas Unity's Destroy only takes effect after the current Update loop.
            if (obj is GameObject go)
                EngineHost.DestroyGameObject(go);
            else if (obj is Component comp)
                EngineHost.DestroyComponent(comp);
            else
                obj.m_Destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            // The root of a child object is marked here, whereas Unity's DontDestroyOnLoad only
            // works on root GameObjects or components on them and leaves a child's hierarchy to be
            // unloaded.
            go.transform.root.gameObject.m_DontDestroyOnLoad = true;
        }

        /// <summary>Components of type T on active objects of the scene (prefabs are not in it).</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return EngineHost.SceneObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.m_Components).OfType<T>().ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_DontDestroyOnLoad;
        internal bool m_IsPrefab;
        Transform m_Transform;

        /// <summary>A copy made by Instantiate, not yet in the scene.</summary>
        internal GameObject(string name, Transform transform)
        {
            this.name = name;
            m_Transform = transform;
            transform.gameObject = this;
            m_Components.Add(transform);
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components.Contains(typeof(RectTransform));
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.gameObject = this;
            m_Components.Add(m_Transform);
            EngineHost.Register(this);
            foreach (var type in components.Where(t => t != typeof(RectTransform) && t != typeof(Transform)))
                AddComponent(type);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get { return !m_Destroyed && m_ActiveSelf && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
                return;
            m_ActiveSelf = value;
            EngineHost.Refresh(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (needed == typeof(RectTransform))
                        MakeRectTransform();
                    else if (needed != null && GetComponent(needed) == null)
                        AddComponent(needed);
                }
            }
            if (type == typeof(RectTransform))
                return MakeRectTransform();
            var comp = (Component)Activator.CreateInstance(type, true);
            comp.gameObject = this;
            m_Components.Add(comp);
            EngineHost.Refresh(this);
            return comp;
        }

        RectTransform MakeRectTransform()
        {
            if (m_Transform is RectTransform rt)
                return rt;
            rt = new RectTransform();
            rt.gameObject = this;
            rt.CopyHierarchyFrom(m_Transform);
            m_Components[m_Components.IndexOf(m_Transform)] = rt;
            m_Transform = rt;
            return rt;
        }

        public T GetComponent<T>() { return m_Components.OfType<T>().FirstOrDefault(); }
        public Component[] GetComponents() { return m_Components.ToArray(); }
        public Component GetComponent(Type type) { return m_Components.FirstOrDefault(type.IsInstanceOfType); }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return m_Transform.SelfAndDescendants()
                .Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.m_Components).OfType<T>().ToArray();
        }

        /// <summary>Finds an active scene object by name.</summary>
        public static GameObject Find(string name)
        {
            return EngineHost.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public void SendMessage(string methodName, object value = null)
        {
            foreach (var behaviour in m_Components.OfType<MonoBehaviour>().ToArray())
                EngineHost.Call(behaviour, methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal List<Transform> m_Children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value); }
        }

        public Vector3 position
        {
            // World position here is only the sum of the local positions up the chain, ignoring
            // every parent's scale (and there is no rotation), whereas Unity composes each
            // parent's rotation and scale into the result.
            get { return m_Parent == null ? localPosition : m_Parent.position + localPosition; }
            set { localPosition = m_Parent == null ? value : value - m_Parent.position; }
        }

        public Transform root { get { return m_Parent == null ? this : m_Parent.root; } }
        public int childCount { get { return m_Children.Count; } }
        public Transform GetChild(int index) { return m_Children[index]; }
        public IEnumerator GetEnumerator() { return m_Children.ToList().GetEnumerator(); }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == m_Parent)
                return;
            if (m_Parent != null)
                m_Parent.m_Children.Remove(this);
            // worldPositionStays is ignored: localPosition stays unchanged, so the world position
            // moves with the new parent, whereas Unity, when it is true, rewrites the local values
            // so the world position stays the same.
            m_Parent = newParent;
            if (newParent != null)
                newParent.m_Children.Add(this);
            EngineHost.Refresh(gameObject);
        }

        internal bool IsInPrefab() { return root.gameObject.m_IsPrefab; }

        internal IEnumerable<Transform> SelfAndDescendants()
        {
            yield return this;
            foreach (var child in m_Children.ToList())
                foreach (var t in child.SelfAndDescendants())
                    yield return t;
        }

        internal void CopyHierarchyFrom(Transform other)
        {
            m_Parent = other.m_Parent;
            if (m_Parent != null)
                m_Parent.m_Children[m_Parent.m_Children.IndexOf(other)] = this;
            m_Children = other.m_Children;
            foreach (var child in m_Children)
                child.m_Parent = this;
            localPosition = other.localPosition;
            localScale = other.localScale;
        }

        internal void DetachForClone()
        {
            m_Parent = null;
            m_Children = new List<Transform>();
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition;
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                EngineHost.Refresh(gameObject);
            }
        }

    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine); }
        public void Invoke(string methodName, float time) { EngineHost.AddInvoke(this, methodName, time); }
        public void CancelInvoke(string methodName) { EngineHost.CancelInvoke(this, methodName); }
    }

    /// <summary>Copies GameObject trees for Instantiate, as Unity's serializer would: public and
    /// [SerializeField] fields of scripts, the whole state of engine components.</summary>
    static class Cloner
    {
        internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, (Transform)CloneComponent(source.transform, map));
            copy.m_ActiveSelf = source.m_ActiveSelf;
            map[source] = copy;
            foreach (var comp in source.m_Components.Where(c => c != source.transform))
            {
                var c = CloneComponent(comp, map);
                c.gameObject = copy;
                copy.m_Components.Add(c);
            }
            foreach (var child in source.transform.m_Children)
            {
                var childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.m_Parent = copy.transform;
                copy.transform.m_Children.Add(childCopy.transform);
            }
            return copy;
        }

        static Component CloneComponent(Component source, Dictionary<Object, Object> map)
        {
            var copy = (Component)Activator.CreateInstance(source.GetType(), true);
            foreach (var field in Fields(source.GetType()))
                field.SetValue(copy, CopyValue(field.GetValue(source)));
            map[source] = copy;
            return copy;
        }

        static object CopyValue(object value)
        {
            if (value is Events.UnityEventBase ev)
                return ev.Clone();
            if (value is Array array)
                return array.Clone();
            if (value is IList list && value.GetType().IsGenericType)
            {
                var newList = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list)
                    newList.Add(item);
                return newList;
            }
            // Other values, such as a Dictionary or an instance of a plain serializable class, are
            // shared by reference between original and copy here, whereas Unity's serializer gives
            // the copy its own copy of a serializable class and does not carry over a dictionary.
            return value;
        }

        /// <summary>The fields a copy takes over: below Component, all of an engine type's, and a
        /// script's public or [SerializeField] ones.</summary>
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (var t = type; t != typeof(Component); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.Name == nameof(Transform.m_Parent) || f.Name == nameof(Transform.m_Children) || f.IsDefined(typeof(NonSerializedAttribute)))
                        continue;
                    if (engine || f.IsPublic || f.IsDefined(typeof(SerializeField)))
                        yield return f;
                }
            }
        }

        internal static void Remap(Dictionary<Object, Object> map)
        {
            foreach (var comp in map.Values.OfType<Component>())
            {
                foreach (var field in Fields(comp.GetType()))
                {
                    var value = field.GetValue(comp);
                    if (value is Object o && map.TryGetValue(o, out var mapped))
                        field.SetValue(comp, mapped);
                    else if (value is Events.UnityEventBase ev)
                        ev.Remap(target => map.TryGetValue((Object)target, out var t) ? t : target);
                    else if (value is IList list && !(value is string))
                        for (int i = 0; i < list.Count; i++)
                            if (list[i] is Object item && map.TryGetValue(item, out var mappedItem))
                                list[i] = mappedItem;
                }
            }
        }
    }
}
