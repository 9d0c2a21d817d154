// Stand-in for the Unity engine's object cloning and asset loading (part of UnityEngine.Engine):
// Instantiate copies a hierarchy with its components' serialized field values (references into the
// copied hierarchy re-pointed to the copy), and Fill gives null serialized fields blank objects as a
// saved prefab or scene would hold them (the rule is written at the top of Engine.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static partial class Engine
    {
        const int MaxFillDepth = 4;
        const int MaxClassDepth = 8;
        static readonly Dictionary<(Type, bool), FieldInfo[]> s_Fields = new Dictionary<(Type, bool), FieldInfo[]>();
        static readonly Dictionary<Type, bool> s_Serializable = new Dictionary<Type, bool>();
        static readonly Type[] s_BaseTypes = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(object) };

        // ---------------------------------------------------------------- serialization rules

        /// <summary>The serialized fields of a type. For copying, fields declared by the engine's own types
        /// count in full (their state is private); otherwise public or [SerializeField], never [NonSerialized].</summary>
        static FieldInfo[] SerializedFields(Type type, bool forClone)
        {
            if (s_Fields.TryGetValue((type, forClone), out var r)) return r;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && Array.IndexOf(s_BaseTypes, t) < 0; t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Engine).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                    bool marked = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (!(marked || (forClone && engine))) continue;
                    if (!IsSerializable(f.FieldType)) continue;
                    list.Add(f);
                }
            }
            return s_Fields[(type, forClone)] = list.ToArray();
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static bool IsSystemType(Type t) => t.Assembly == typeof(object).Assembly || (t.Namespace ?? "").StartsWith("System");

        static bool IsSerializable(Type t)
        {
            if (s_Serializable.TryGetValue(t, out var r)) return r;
            s_Serializable[t] = false;   // guards recursion
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) r = true;
            else if (typeof(Object).IsAssignableFrom(t)) r = true;
            else if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer || t == typeof(object)) r = false;
            else if (t.IsArray || IsList(t))
            {
                var e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                r = (!t.IsArray || t.GetArrayRank() == 1) && !e.IsArray && !IsList(e) && IsSerializable(e);
            }
            else if (t.IsValueType) r = t.Assembly == typeof(Engine).Assembly || (t.IsSerializable && !IsSystemType(t));
            else r = t.IsSerializable && !t.IsAbstract && !IsSystemType(t);
            return s_Serializable[t] = r;
        }

        static object NewInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (Exception) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        // ---------------------------------------------------------------- Instantiate

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, (Vector3 pos, Quaternion rot)? placement)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return CloneHierarchy(go, parent, worldPositionStays, placement, out _);
            if (original is Component comp)
            {
                CloneHierarchy(comp.m_GameObject, parent, worldPositionStays, placement, out var map);
                return (Object)map[comp];
            }
            var copy = (Object)NewInstance(original.GetType());
            CopyFields(original, copy, new Dictionary<Object, Object>());
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CloneHierarchy(GameObject src, Transform parent, bool worldPositionStays, (Vector3 pos, Quaternion rot)? placement, out Dictionary<Object, Object> map)
        {
            BeginBatch();
            var prevAsset = s_CreatingAsset;
            s_CreatingAsset = false;
            try
            {
                map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
                var pairs = new List<(Component, Component)>();
                var root = CloneObject(src, map, pairs);
                foreach (var (a, b) in pairs) CopyFields(a, b, map);
                root.m_Name = src.m_Name + "(Clone)";
                if (placement.HasValue)
                {
                    if (parent != null) root.m_Transform.SetParent(parent, false);
                    root.m_Transform.position = placement.Value.pos;
                    root.m_Transform.rotation = placement.Value.rot;
                }
                else if (parent != null)
                {
                    if (worldPositionStays)
                    {
                        root.m_Transform.position = src.m_Transform.position;
                        root.m_Transform.rotation = src.m_Transform.rotation;
                        root.m_Transform.m_LocalScale = src.m_Transform.lossyScale;
                    }
                    root.m_Transform.SetParent(parent, worldPositionStays);
                }
                Sync(root);
                return root;
            }
            finally
            {
                s_CreatingAsset = prevAsset;
                EndBatch();
            }
        }

        static GameObject CloneObject(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var dst = new GameObject(src.m_Name);
            dst.m_Blank = src.m_Blank;
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.m_Transform.CopyFrom(src.m_Transform);
            map[src] = dst;
            map[src.m_Transform] = dst.m_Transform;
            foreach (var c in src.m_Components.ToArray())
            {
                if (c is Transform || c.m_Destroyed) continue;
                var n = CreateComponent(dst, c.GetType());
                if (n is Behaviour nb) nb.m_Enabled = ((Behaviour)c).m_Enabled;
                dst.m_Components.Add(n);
                Register(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var ch in src.m_Transform.m_Children.ToArray())
            {
                if (ch.m_Destroyed) continue;
                var cc = CloneObject(ch.m_GameObject, map, pairs);
                UnregisterRoot(cc);
                cc.m_Transform.m_Parent = dst.m_Transform;
                dst.m_Transform.m_Children.Add(cc.m_Transform);
            }
            return dst;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (var f in SerializedFields(src.GetType(), true))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (depth > MaxClassDepth) return null;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (IsList(t))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(CopyValue(e, map, depth + 1));
                return nl;
            }
            if (!IsSerializable(t)) return null;
            var n = NewInstance(t);
            CopyFields(v, n, map, depth + 1);
            return n;
        }

        // ---------------------------------------------------------------- Fill

        static int s_FillCount;

        static void FillHierarchy(GameObject root)
        {
            if (!Object.IsAlive(root)) return;
            BeginBatch();
            try
            {
                s_FillCount = 0;
                FillGameObject(root, 0, new HashSet<object>(ReferenceEqualityComparer.Instance));
            }
            finally { EndBatch(); }
        }

        static void FillGameObject(GameObject go, int depth, HashSet<object> visited)
        {
            foreach (var g in go.Descendants(true).ToArray())
                foreach (var c in g.m_Components.ToArray())
                    if (!(c is Transform)) FillObject(c, g, depth, visited, 0);
        }

        static void FillObject(object obj, GameObject place, int depth, HashSet<object> visited, int classDepth)
        {
            if (!visited.Add(obj)) return;
            foreach (var f in SerializedFields(obj.GetType(), false))
            {
                var ft = f.FieldType;
                var v = f.GetValue(obj);
                if (ft == typeof(string)) { if (v == null) f.SetValue(obj, ""); }
                else if (typeof(Object).IsAssignableFrom(ft))
                {
                    // A component made with new (not on a GameObject) is no live object: the prefab's value replaces it.
                    if ((v == null || (v is Component made && (made.m_GameObject == null || !made.m_GameObject.m_Components.Contains(made)))) && depth < MaxFillDepth && s_FillCount < 20000)
                    {
                        // Unity leaves an unassigned Object reference null when it loads a prefab
                        // or scene. This stub instead builds a blank GameObject, a component on a
                        // blank GameObject, or a new asset for the field. A component made with
                        // new but never added to a GameObject is replaced the same way. Filling
                        // stops at MaxFillDepth nesting or after 20000 creations in one fill.
                        var n = MakeFilled(ft, f.Name, place, depth, visited);
                        if (n != null) f.SetValue(obj, n);
                    }
                }
                else if (ft.IsArray || IsList(ft))
                {
                    if (v == null) f.SetValue(obj, ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Activator.CreateInstance(ft));
                    else if (classDepth < MaxClassDepth)
                        foreach (var e in (IList)v)
                            if (e != null && !(e is Object) && !e.GetType().IsValueType && !(e is string)) FillObject(e, place, depth, visited, classDepth + 1);
                }
                else if (!ft.IsValueType && !ft.IsPrimitive && classDepth < MaxClassDepth)
                {
                    if (v == null) { v = NewInstance(ft); f.SetValue(obj, v); }
                    FillObject(v, place, depth, visited, classDepth + 1);
                }
            }
        }

        static Object MakeFilled(Type ft, string name, GameObject place, int depth, HashSet<object> visited)
        {
            bool prefab = name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
            if (ft == typeof(GameObject))
            {
                s_FillCount++;
                // If the field name contains "prefab", the blank becomes a template outside the
                // scene. Otherwise it becomes a new child of the component's own GameObject. Unity
                // creates neither.
                var blank = prefab ? NewTemplate(name) : NewChild(place, name);
                blank.m_Blank = true;
                return blank;
            }
            if (typeof(Component).IsAssignableFrom(ft))
            {
                // Abstract or base component types cannot be added, so the field is left as it is.
                if (ft.IsAbstract || ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour)) return null;
                s_FillCount++;
                var go = prefab ? NewTemplate(name) : NewChild(place, name);
                go.m_Blank = true;
                var comp = typeof(Transform).IsAssignableFrom(ft) ? go.m_Transform : go.AddComponent(ft);
                FillGameObject(go, depth + 1, visited);
                return comp;
            }
            if (ft.IsAbstract || ft == typeof(Object)) return null;
            s_FillCount++;
            // Any other asset type, such as a ScriptableObject, is created empty and named after
            // the field. A ScriptableObject then has its own fields filled.
            var asset = (Object)NewInstance(ft);
            asset.name = name;
            if (asset is ScriptableObject) FillObject(asset, place, depth + 1, visited, 0);
            return asset;
        }

        static GameObject NewChild(GameObject place, string name)
        {
            var prev = s_CreatingAsset;
            s_CreatingAsset = false;
            try
            {
                var go = new GameObject(name);
                go.m_Transform.SetParent(place.m_Transform, false);
                return go;
            }
            finally { s_CreatingAsset = prev; }
        }

        /// <summary>A placeholder asset of the given type named after its path (prefabs become filled templates).</summary>
        internal static Object Placeholder(Type type, string name)
        {
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                var blank = NewTemplate(name);
                blank.m_Blank = true;
                return blank;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                var go = NewTemplate(name);
                go.m_Blank = true;
                var c = typeof(Transform).IsAssignableFrom(type) ? go.m_Transform : go.AddComponent(type);
                FillHierarchy(go);
                return c;
            }
            if (type.IsAbstract) return null;
            var asset = (Object)NewInstance(type);
            asset.name = name;
            return asset;
        }
    }
}
