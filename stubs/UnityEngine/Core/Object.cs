// Stand-in for the Unity engine's Object (UnityEngine.Object): names, instance ids, Unity's ==/bool rule
// (a destroyed object equals null), Destroy (end of frame), DestroyImmediate, DontDestroyOnLoad,
// Instantiate (clones a hierarchy, see Engine.Clone) and FindObjectOfType(s).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        readonly int m_InstanceID = ++s_NextId;
        string m_ObjName = "";
        internal bool m_Destroyed;

        public string name
        {
            get
            {
                if (this is GameObject g) return g.m_Name;
                if (this is Component c && c.m_GameObject != null) return c.m_GameObject.m_Name;
                return m_ObjName;
            }
            set
            {
                if (this is GameObject g) g.m_Name = value ?? "";
                else if (this is Component c && c.m_GameObject != null) c.m_GameObject.m_Name = value ?? "";
                else m_ObjName = value ?? "";
            }
        }

        public int GetInstanceID() => m_InstanceID;
        public override int GetHashCode() => m_InstanceID;
        public override bool Equals(object other)
        {
            if (other == null) return !IsAlive(this);
            return other is Object o && this == o;
        }
        public override string ToString() => name + " (" + GetType().FullName + ")";

        internal static bool IsAlive(Object o) => (object)o != null && !o.m_Destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xa = IsAlive(x), ya = IsAlive(y);
            if (!xa && !ya) return true;
            if (!xa || !ya) return false;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object o) => IsAlive(o);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        /// <summary>
        /// allowDestroyingAssets is ignored, so any live object is destroyed at once; Unity refuses
        /// to destroy assets unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!IsAlive(obj)) return;
            Engine.DestroyNow(obj);
        }
        /// <summary>
        /// A child object marks its whole root hierarchy as kept; Unity keeps only root GameObjects
        /// and only warns for a child.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            var root = go.transform.root.gameObject;
            root.m_DontDestroy = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, false, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent, false, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Engine.Clone(original, parent, worldPositionStays, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, null, false, (position, rotation));
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Engine.Clone(original, parent, false, (position, rotation));
        public static Object Instantiate(Object original) => Engine.Clone(original, null, false, null);
        public static Object Instantiate(Object original, Transform parent) => Engine.Clone(original, parent, false, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Engine.Clone(original, parent, instantiateInWorldSpace, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, null, false, (position, rotation));
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Engine.Clone(original, parent, false, (position, rotation));

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => Engine.FindLive(type, false).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindLive(typeof(T), false).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type) => Engine.FindLive(type, false).ToArray();
    }
}
