// Stand-in for the Unity engine's GameObject (UnityEngine): name, tag, layer, components, active flags
// (SetActive/activeSelf/activeInHierarchy, which drive Awake/OnEnable/OnDisable through Engine.Sync),
// Find by name or path, GetComponent(s)(InChildren/InParent), AddComponent (honours RequireComponent).
// Every GameObject carries a RectTransform (a Transform subclass), since the game's objects are UI.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal string m_Name;
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_Asset;          // root of a template outside the scene (prefab / placeholder)
        internal bool m_DontDestroy;
        internal bool m_Blank;          // made by the fill rule: other components come on demand
        internal bool m_BeingDestroyed;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            m_Name = name ?? "";
            m_Asset = Engine.s_CreatingAsset;
            // Unity gives a new GameObject a plain Transform, but this stub always gives it a
            // RectTransform.
            var t = new RectTransform();
            t.m_GameObject = this;
            m_Transform = t;
            m_Components.Add(t);
            Engine.RegisterRoot(this);
            if (components != null) foreach (var c in components) AddComponent(c);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        /// <summary>
        /// This stub accepts any string as a tag, while Unity throws for a tag not defined in the
        /// project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy
        {
            get
            {
                for (var t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        /// <summary>True when the object is in the scene and active in the hierarchy (gets messages).</summary>
        internal bool IsLive
        {
            get
            {
                if (m_Destroyed) return false;
                Transform t = m_Transform;
                for (; ; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                    if (t.m_Parent == null) break;
                }
                return !t.m_GameObject.m_Asset;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            Engine.Sync(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return m_Transform;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && !rc.m_Type0.IsAbstract && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            var c = Engine.CreateComponent(this, type);
            m_Components.Add(c);
            Engine.Register(c);
            Engine.Sync(this);
            return c;
        }

        static bool Is(Component c, Type t) => !c.m_Destroyed && t.IsInstanceOfType(c);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (Is(c, type)) return c;
            // Unity returns null when no matching component exists. On a blank object, this stub
            // instead adds the component and fills its fields.
            if (!m_Blank || type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type) || typeof(Transform).IsAssignableFrom(type)) return null;
            Engine.BeginBatch();
            try
            {
                var added = AddComponent(type);
                Engine.Fill(this);
                return added;
            }
            finally { Engine.EndBatch(); }
        }
        public T[] GetComponents<T>() => m_Components.Where(c => Is(c, typeof(T))).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => m_Components.Where(c => Is(c, type)).ToArray();

        internal IEnumerable<GameObject> Descendants(bool includeInactive)
        {
            if (!includeInactive && !m_ActiveSelf) yield break;
            yield return this;
            foreach (var ch in m_Transform.m_Children.ToArray())
                foreach (var g in ch.m_GameObject.Descendants(includeInactive)) yield return g;
        }
        IEnumerable<GameObject> SearchRoots(bool includeInactive) => includeInactive || activeInHierarchy ? Descendants(true).Where(g => includeInactive || g.activeInHierarchy) : Enumerable.Empty<GameObject>();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (var g in SearchRoots(includeInactive)) { var c = g.GetComponent(type); if (c != null) return c; }
            return null;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => SearchRoots(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => SearchRoots(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray();

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
        public Component GetComponentInParent(Type type) => GetComponentInParent(type, false);
        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (var t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!includeInactive && !t.m_GameObject.activeInHierarchy) continue;
                var c = t.m_GameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public static GameObject Find(string name) => Engine.FindGameObject(name);
        /// <summary>
        /// Unity throws for an undefined tag, while this stub just returns an empty array.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.LiveObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
    }
}
