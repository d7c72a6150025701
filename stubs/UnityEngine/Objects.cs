// Stand-in for the Unity engine: objects, game objects, components and their life cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string m_name = "";
        [NonSerialized] internal bool destroyed;

        public virtual string name { get => m_name; set => m_name = value; }

        static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>Takes effect at the end of the frame, or t seconds of game time later.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (!Dead(obj)) Engine.timedDestroys.Add((obj, Time.time + t));
        }

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            // A child object here marks its root to be kept, while Unity keeps only root objects
            // this way and warns when given anything else.
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            go.transform.root.gameObject.dontDestroy = true;
        }

        public static GameObject Instantiate(GameObject original) => Engine.Clone(original, null, false, null);
        public static GameObject Instantiate(GameObject original, Transform parent) => Engine.Clone(original, parent, false, null);
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) => Engine.Clone(original, null, true, (position, rotation));

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();

        public override string ToString() => name;
    }

    public class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal bool dontDestroy, isAsset;
        bool m_active = true;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        /// <summary>A RectTransform among the types takes the place of the Transform.</summary>
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            Attach(types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Engine.objects.Add(this);
            foreach (Type t in types.Where(t => t != typeof(RectTransform))) AddComponent(t);
        }

        internal GameObject(string name, Transform transform)
        {
            this.name = name;
            Attach(transform);
        }

        internal void Attach(Component c)
        {
            c.m_gameObject = this;
            components.Add(c);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => m_active;
        public bool activeInHierarchy => m_active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_active == value) return;
            Engine.ChangeActivation(this, () => m_active = value);
        }

        internal void SetActiveQuiet(bool value) => m_active = value;

        public bool CompareTag(string t) => tag == t;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            Attach(c);
            if (activeInHierarchy) Engine.Wake(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        /// <summary>
        /// The object itself is searched whatever its state; below it, unless asked, only objects active
        /// up to it.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Engine.Subtree(transform).Where(t => includeInactive || ActiveUpTo(t))
                .SelectMany(t => t.gameObject.components).OfType<T>().ToArray();
        bool ActiveUpTo(Transform t) => t == transform || (t.gameObject.activeSelf && ActiveUpTo(t.parent));

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_gameObject;

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject.transform;
        public override string name { get => m_gameObject.name; set => m_gameObject.name = value; }
        public string tag { get => m_gameObject.tag; set => m_gameObject.tag = value; }
        public bool CompareTag(string t) => m_gameObject.CompareTag(t);
        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
        bool ActiveUpTo(Transform t) => t == transform || (t.gameObject.activeSelf && ActiveUpTo(t.parent));

        public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;

        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (this is MonoBehaviour mb && gameObject.activeInHierarchy && mb.awoken) Engine.SetEnabledState(mb, value);
            }
        }

        public bool isActiveAndEnabled => m_enabled && gameObject.activeInHierarchy;
    }

    public class Coroutine
    {
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started, enableCalled;
        [NonSerialized] internal List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Unity refuses to start a coroutine on an inactive game object and logs an error, but
            // nothing in this method checks for that.
            Coroutine c = new Coroutine();
            c.stack.Push(routine);
            if (Engine.Advance(c)) coroutines.Add(c);
            return c;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    /// <summary>
    /// These constructors drop their arguments, whereas Unity's attributes keep them in readonly
    /// fields: tooltip for Tooltip, minLines and maxLines for TextArea, min and max for Range.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : Attribute { public TextAreaAttribute(int minLines, int maxLines) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
}
