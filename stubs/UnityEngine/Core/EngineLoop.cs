// Stand-in for the Unity engine's player loop (part of UnityEngine.Engine): object registry, life-cycle
// messages found by name (private included), frame loop (Start, Update, coroutines, LateUpdate,
// end-of-frame coroutines, pending Destroy), coroutine scheduling and scene loading.
// An exception in a message or coroutine is logged with Debug.LogException and the frame goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        internal static bool s_CreatingAsset;
        [ThreadStatic] internal static GameObject s_ConstructingFor;

        static readonly List<GameObject> s_Roots = new List<GameObject>();
        static readonly List<GameObject> s_AssetRoots = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float time)> s_DelayedDestroys = new List<(Object, float)>();
        static readonly List<Object> s_PendingDestroys = new List<Object>();
        /// <summary>
        /// Scenes are built by an Action the host registers under the scene name, where Unity loads
        /// the scene from the build; LoadSceneNow logs an error and keeps the current objects for a
        /// name with no builder.
        /// </summary>
        static readonly Dictionary<string, Action> s_SceneBuilders = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), Func<MonoBehaviour, object>> s_Methods = new Dictionary<(Type, string), Func<MonoBehaviour, object>>();
        static readonly List<GameObject> s_Dirty = new List<GameObject>();
        static readonly HashSet<GameObject> s_DirtySet = new HashSet<GameObject>(ReferenceEqualityComparer.Instance);
        static int s_Batch;
        static bool s_InEndOfFrame;

        // time
        internal static int s_FrameCount;
        internal static float s_Time, s_UnscaledTime, s_TimeScale = 1f, s_SceneLoadTime;

        // scenes
        internal static string s_ActiveScene = "";
        static string s_PendingScene;
        static AsyncOperation s_PendingSceneOp;
        static readonly List<AsyncOperation> s_WaitingSceneOps = new List<AsyncOperation>();

        static readonly List<Action> s_NextFrame = new List<Action>();

        /// <summary>Runs an engine callback (video/playable end, prepare done) in the next frame's update.</summary>
        internal static void NextFrame(Action a) => s_NextFrame.Add(a);

        static void RunNextFrameCallbacks()
        {
            if (s_NextFrame.Count == 0) return;
            var list = s_NextFrame.ToArray();
            s_NextFrame.Clear();
            foreach (var a in list)
            {
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        // ---------------------------------------------------------------- registry

        internal static void RegisterRoot(GameObject go)
        {
            if (go.m_Destroyed) return;
            var list = go.m_Asset ? s_AssetRoots : s_Roots;
            if (!list.Contains(go)) list.Add(go);
        }
        internal static void UnregisterRoot(GameObject go) { s_Roots.Remove(go); s_AssetRoots.Remove(go); }

        internal static IEnumerable<GameObject> LiveObjects() => s_Roots.ToArray().SelectMany(r => r.Descendants(true)).Where(g => !g.m_Destroyed);
        static IEnumerable<GameObject> AllObjects() => LiveObjects().Concat(s_AssetRoots.ToArray().SelectMany(r => r.Descendants(true)));

        internal static IEnumerable<Object> FindLive(Type type, bool includeInactive)
        {
            foreach (var go in LiveObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) { yield return go; continue; }
                foreach (var c in go.m_Components.ToArray()) if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static Object[] FindAll(Type type)
        {
            var list = new List<Object>();
            foreach (var go in AllObjects())
            {
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (var c in go.m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
            }
            foreach (var a in Resources.CachedAssets()) if (type.IsInstanceOfType(a) && !list.Contains(a)) list.Add(a);
            var arr = Array.CreateInstance(type, list.Count);
            for (int i = 0; i < list.Count; i++) arr.SetValue(list[i], i);
            return (Object[])arr;
        }

        internal static GameObject FindGameObject(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.IndexOf('/') < 0)
                return LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
            bool absolute = name.StartsWith("/");
            var parts = name.Trim('/').Split('/');
            var starts = absolute ? s_Roots.ToArray().AsEnumerable() : LiveObjects();
            foreach (var s in starts)
            {
                if (s.name != parts[0] || !s.activeInHierarchy) continue;
                var t = parts.Length == 1 ? s.transform : s.transform.Find(string.Join("/", parts.Skip(1)));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        internal static Component CreateComponent(GameObject go, Type type)
        {
            var prev = s_ConstructingFor;
            s_ConstructingFor = go;
            try
            {
                var c = (Component)Activator.CreateInstance(type, true);
                c.m_GameObject = go;
                return c;
            }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
            finally { s_ConstructingFor = prev; }
        }

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour mb) s_Behaviours.Add(mb);
        }

        internal static GameObject NewTemplate(string name, params Type[] components)
        {
            var prev = s_CreatingAsset;
            s_CreatingAsset = true;
            try { return new GameObject(name, components); }
            finally { s_CreatingAsset = prev; }
        }

        // ---------------------------------------------------------------- messages

        /// <summary>The message method of that name (no parameters, any visibility, most derived first),
        /// compiled to a delegate that returns what the method returns (null for void).</summary>
        static Func<MonoBehaviour, object> FindMessage(Type type, string name)
        {
            var key = (type, name);
            if (s_Methods.TryGetValue(key, out var f)) return f;
            MethodInfo m = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0 && !x.IsGenericMethodDefinition);
            if (m != null)
            {
                var p = Expression.Parameter(typeof(MonoBehaviour), "mb");
                Expression call = Expression.Call(Expression.Convert(p, m.DeclaringType), m);
                call = m.ReturnType == typeof(void) ? (Expression)Expression.Block(call, Expression.Constant(null))
                     : Expression.Convert(call, typeof(object));
                f = Expression.Lambda<Func<MonoBehaviour, object>>(call, p).Compile();
            }
            return s_Methods[key] = f;
        }

        static void Call(MonoBehaviour mb, string name)
        {
            var f = FindMessage(mb.GetType(), name);
            if (f == null) return;
            object r;
            try { r = f(mb); }
            catch (Exception e) { Debug.LogException(e); return; }
            // Any message returning an IEnumerator is started as a coroutine here, Update
            // included, whereas Unity allows this for Start but reports a script error for an
            // Update coroutine.
            if (r is IEnumerator routine && !mb.m_Destroyed) StartCoroutine(mb, routine);
        }

        // ---------------------------------------------------------------- life cycle

        internal static void BeginBatch() => s_Batch++;
        internal static void EndBatch()
        {
            if (--s_Batch > 0) return;
            while (s_Dirty.Count > 0)
            {
                var list = s_Dirty.ToArray();
                s_Dirty.Clear();
                s_DirtySet.Clear();
                foreach (var go in list) SyncTree(go);
            }
        }

        /// <summary>Brings every component of the subtree in line with its active/enabled state:
        /// Awake on first activation, OnEnable/OnDisable on changes, coroutines stopped when inactive.</summary>
        internal static void Sync(GameObject go)
        {
            if (s_Batch > 0) { if (s_DirtySet.Add(go)) s_Dirty.Add(go); return; }
            SyncTree(go);
        }

        static void SyncTree(GameObject go)
        {
            if (go.m_Destroyed) return;
            foreach (var c in go.m_Components.ToArray()) SyncComponent(c);
            foreach (var ch in go.m_Transform.m_Children.ToArray()) SyncTree(ch.m_GameObject);
        }

        static void SyncComponent(Component c)
        {
            if (c.m_Destroyed) return;
            var go = c.m_GameObject;
            bool live = go.IsLive;
            if (c is MonoBehaviour mb)
            {
                if (live && !mb.m_Awoken)
                {
                    mb.m_Awoken = true;
                    Call(mb, "Awake");
                    if (mb.m_Destroyed) return;
                    live = go.IsLive;
                }
                bool want = live && mb.m_Enabled;
                if (want && !mb.m_EnabledState) { mb.m_EnabledState = true; Call(mb, "OnEnable"); }
                else if (!want && mb.m_EnabledState) { mb.m_EnabledState = false; Call(mb, "OnDisable"); }
                if (!go.IsLive && mb.m_Coroutines.Count > 0) StopCoroutines(mb, x => true);
            }
            else if (live) c.m_Awoken = true;
        }

        // ---------------------------------------------------------------- frame loop

        static void RunFrame()
        {
            ProcessDestroys();
            if (s_PendingScene != null) LoadPendingScene();

            s_FrameCount++;
            s_Time += FrameTime * s_TimeScale;
            s_UnscaledTime += FrameTime;

            for (int i = s_DelayedDestroys.Count - 1; i >= 0; i--)
                if (s_DelayedDestroys[i].time <= s_Time) { s_PendingDestroys.Add(s_DelayedDestroys[i].obj); s_DelayedDestroys.RemoveAt(i); }

            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            var behaviours = s_Behaviours.ToArray();
            foreach (var mb in behaviours)
                if (!mb.m_Started && !mb.m_Destroyed && mb.m_EnabledState) { mb.m_Started = true; Call(mb, "Start"); }

            foreach (var mb in behaviours)
                if (mb.m_Started && mb.m_EnabledState && !mb.m_Destroyed) Call(mb, "Update");

            RunNextFrameCallbacks();
            RunCoroutines(false);
            Animator.TickAll(FrameTime * s_TimeScale);

            foreach (var mb in s_Behaviours.ToArray())
                if (mb.m_Started && mb.m_EnabledState && !mb.m_Destroyed) Call(mb, "LateUpdate");

            ProcessDestroys();
            // End-of-frame coroutines run right after LateUpdate and pending destroys, since
            // nothing is rendered; Unity runs them after the frame has been rendered.
            s_InEndOfFrame = true;
            try { RunCoroutines(true); } finally { s_InEndOfFrame = false; }
            ProcessDestroys();
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        // ---------------------------------------------------------------- destroy

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t > 0) s_DelayedDestroys.Add((obj, s_Time + t));
            else if (!s_PendingDestroys.Contains(obj)) s_PendingDestroys.Add(obj);
        }

        static void ProcessDestroys()
        {
            while (s_PendingDestroys.Count > 0)
            {
                var list = s_PendingDestroys.ToArray();
                s_PendingDestroys.Clear();
                foreach (var o in list) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj)) return;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb) EndBehaviour(mb);
                c.m_Destroyed = true;
                c.m_GameObject.m_Components.Remove(c);
            }
            else obj.m_Destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.m_BeingDestroyed) return;
            var all = go.Descendants(true).ToList();
            foreach (var g in all) g.m_BeingDestroyed = true;
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_EnabledState) { mb.m_EnabledState = false; Call(mb, "OnDisable"); }
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb) EndBehaviour(mb);
            foreach (var g in all)
            {
                foreach (var c in g.m_Components) c.m_Destroyed = true;
                g.m_Destroyed = true;
            }
            var t = go.m_Transform;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            UnregisterRoot(go);
        }

        static void EndBehaviour(MonoBehaviour mb)
        {
            if (mb.m_Destroyed) return;
            if (mb.m_EnabledState) { mb.m_EnabledState = false; Call(mb, "OnDisable"); }
            StopCoroutines(mb, x => true);
            if (mb.m_Awoken) Call(mb, "OnDestroy");
            mb.m_Destroyed = true;
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (mb.m_GameObject == null || !mb.m_GameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = mb, m_Routine = routine };
            s_Coroutines.Add(c);
            mb.m_Coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            for (int guard = 0; ; guard++)
            {
                if (c.m_Done) return;
                if (guard > 100000) { SetFrameWait(c); return; }
                bool more;
                try { more = c.m_Routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c, true); return; }
                if (c.m_Done) return;
                if (!more) { Finish(c, true); return; }
                if (SetWait(c, c.m_Routine.Current)) return;
            }
        }

        static void SetFrameWait(Coroutine c) { c.m_Wait = Coroutine.Wait.Frame; c.m_ResumeFrame = s_FrameCount + 1; c.m_WaitObject = null; }

        /// <summary>Sets what the coroutine waits for; false when it can go on at once.</summary>
        static bool SetWait(Coroutine c, object y)
        {
            c.m_WaitObject = y;
            switch (y)
            {
                case null:
                    SetFrameWait(c); return true;
                case WaitForSeconds w:
                    c.m_Wait = Coroutine.Wait.Seconds; c.m_ResumeFrame = s_FrameCount + 1; c.m_ResumeTime = s_Time + w.m_Seconds; return true;
                case WaitForEndOfFrame _:
                    c.m_Wait = Coroutine.Wait.EndOfFrame; c.m_ResumeFrame = s_InEndOfFrame ? s_FrameCount + 1 : s_FrameCount; return true;
                case CustomYieldInstruction cy:
                    bool keep;
                    try { keep = cy.keepWaiting; }
                    catch (Exception e) { Debug.LogException(e); Finish(c, true); return true; }
                    if (!keep) return false;
                    c.m_Wait = Coroutine.Wait.Custom; return true;
                case Coroutine co:
                    if (co.m_Done) return false;
                    c.m_Wait = Coroutine.Wait.Child; co.m_Waiters.Add(c); return true;
                case AsyncOperation op:
                    if (op.isDone) return false;
                    c.m_Wait = Coroutine.Wait.Async; return true;
                case IEnumerator e:
                    var child = new Coroutine { m_Owner = c.m_Owner, m_Routine = e };
                    s_Coroutines.Add(child);
                    c.m_Owner.m_Coroutines.Add(child);
                    c.m_Child = child;
                    Advance(child);
                    if (child.m_Done) return false;
                    c.m_Wait = Coroutine.Wait.Child; c.m_WaitObject = child; child.m_Waiters.Add(c); return true;
                default:
                    SetFrameWait(c); return true;
            }
        }

        static void Finish(Coroutine c, bool completed)
        {
            if (c.m_Done) return;
            c.m_Done = true;
            c.m_Owner.m_Coroutines.Remove(c);
            if (c.m_Child != null && !c.m_Child.m_Done) Finish(c.m_Child, false);
            var waiters = c.m_Waiters.ToArray();
            c.m_Waiters.Clear();
            foreach (var w in waiters)
            {
                if (w.m_Done || w.m_WaitObject != c) continue;
                if (completed) { w.m_Wait = Coroutine.Wait.None; Advance(w); }
                else { w.m_Wait = Coroutine.Wait.Frame; w.m_ResumeFrame = s_FrameCount; }
            }
        }

        internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> which)
        {
            foreach (var c in mb.m_Coroutines.ToArray())
                if (!c.m_Done && which(c)) Finish(c, false);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in s_Coroutines.ToArray())
            {
                if (c.m_Done) continue;
                bool ready;
                switch (c.m_Wait)
                {
                    case Coroutine.Wait.EndOfFrame: ready = endOfFrame && c.m_ResumeFrame <= s_FrameCount; break;
                    case Coroutine.Wait.Frame: ready = !endOfFrame && c.m_ResumeFrame <= s_FrameCount; break;
                    case Coroutine.Wait.Seconds: ready = !endOfFrame && c.m_ResumeFrame <= s_FrameCount && s_Time >= c.m_ResumeTime; break;
                    case Coroutine.Wait.Async: ready = !endOfFrame && ((AsyncOperation)c.m_WaitObject).isDone; break;
                    case Coroutine.Wait.Custom:
                        if (endOfFrame) { ready = false; break; }
                        try { ready = !((CustomYieldInstruction)c.m_WaitObject).keepWaiting; }
                        catch (Exception e) { Debug.LogException(e); Finish(c, true); ready = false; }
                        break;
                    case Coroutine.Wait.None: ready = !endOfFrame; break;
                    default: ready = false; break;
                }
                if (!ready || c.m_Done) continue;
                c.m_Wait = Coroutine.Wait.None;
                Advance(c);
            }
        }

        // ---------------------------------------------------------------- scenes

        internal static AsyncOperation RequestSceneLoad(string name, bool async)
        {
            var op = new AsyncOperation();
            if (s_PendingScene != null && s_PendingSceneOp != null) s_WaitingSceneOps.Add(s_PendingSceneOp);
            s_PendingScene = name;
            s_PendingSceneOp = op;
            if (!async) op.allowSceneActivation = true;
            return op;
        }

        static void LoadPendingScene()
        {
            if (s_PendingSceneOp != null && !s_PendingSceneOp.allowSceneActivation) { s_PendingSceneOp.m_Progress = 0.9f; return; }
            string name = s_PendingScene;
            var op = s_PendingSceneOp;
            s_PendingScene = null; s_PendingSceneOp = null;
            LoadSceneNow(name);
            foreach (var w in s_WaitingSceneOps) w.Complete();
            s_WaitingSceneOps.Clear();
            op?.Complete();
        }

        static void LoadSceneNow(string name)
        {
            if (!s_SceneBuilders.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered by the host.");
                return;
            }
            foreach (var root in s_Roots.ToArray())
                if (!root.m_DontDestroy) DestroyNow(root);
            ProcessDestroys();
            s_ActiveScene = name;
            s_SceneLoadTime = s_Time;
            Debug.Log("[Engine] scene '" + name + "' loaded");
            // Unlike Unity, where AddComponent calls Awake at once, components created while the
            // builder runs get Awake and OnEnable only when EndBatch runs after the whole builder,
            // because Sync only queues objects while the batch count is above zero; every root is
            // queued as well, so objects that never called Sync are still woken.
            BeginBatch();
            try { build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally
            {
                foreach (var r in s_Roots) if (s_DirtySet.Add(r)) s_Dirty.Add(r);
                EndBatch();
            }
        }

        // ---------------------------------------------------------------- reset

        static void ResetAll()
        {
            foreach (var r in s_Roots.ToArray()) DestroyNow(r);
            foreach (var r in s_AssetRoots.ToArray()) DestroyNow(r);
            s_Roots.Clear(); s_AssetRoots.Clear(); s_Behaviours.Clear(); s_Coroutines.Clear();
            s_DelayedDestroys.Clear(); s_PendingDestroys.Clear(); s_SceneBuilders.Clear(); s_Dirty.Clear(); s_DirtySet.Clear(); s_NextFrame.Clear();
            s_Batch = 0; s_InEndOfFrame = false;
            s_FrameCount = 0; s_Time = s_UnscaledTime = s_SceneLoadTime = 0f; s_TimeScale = 1f;
            s_ActiveScene = ""; s_PendingScene = null; s_PendingSceneOp = null; s_WaitingSceneOps.Clear();
            Resources.ClearCache();
            PlayerPrefs.Reload();
            Random.InitState(0);
            Animator.s_All.Clear();
        }
    }
}
