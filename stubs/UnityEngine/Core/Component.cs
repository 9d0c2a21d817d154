// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour (UnityEngine): the component
// side of GameObject, `enabled` (drives OnEnable/OnDisable), and coroutines (StartCoroutine/StopCoroutine,
// run by Engine). The message methods (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy)
// are found by name, private included, and called by Engine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;

        /// <summary>
        /// Outside Engine.CreateComponent this field is null, so a component made with new has no
        /// GameObject; Unity warns when a MonoBehaviour is made with new.
        /// </summary>
        public Component() { m_GameObject = Engine.s_ConstructingFor; }

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;
        public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public Component[] GetComponents(Type type) => m_GameObject.GetComponents(type);
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type t) => m_GameObject.GetComponentInChildren(t);
        public Component GetComponentInChildren(Type t, bool includeInactive) => m_GameObject.GetComponentInChildren(t, includeInactive);
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) => m_GameObject.GetComponentsInChildren(t, includeInactive);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
        public T GetComponentInParent<T>(bool includeInactive) => m_GameObject.GetComponentInParent<T>(includeInactive);
        public Component GetComponentInParent(Type t) => m_GameObject.GetComponentInParent(t);
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        internal bool m_EnabledState;   // OnEnable has been called and OnDisable not yet

        public bool enabled
        {
            get => m_Enabled;
            set { if (m_Enabled == value) return; m_Enabled = value; if (m_GameObject != null) Engine.Sync(m_GameObject); }
        }
    }

    /// <summary>
    /// Unlike Unity's MonoBehaviour, there is no Invoke, InvokeRepeating or string-named
    /// StartCoroutine here.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Started;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, c => c.m_Routine == routine);
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(this, c => c == routine);
        public void StopAllCoroutines() => Engine.StopCoroutines(this, c => true);

        public static void print(object message) => Debug.Log(message);
    }
}
