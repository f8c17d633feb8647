// Stand-in for the Unity engine's player loop. Engine.Tick runs one frame: Start before a
// behaviour's first Update, Update, coroutines, LateUpdate, then the objects destroyed this frame.
// Time advances with each frame. The player (player/) calls Tick; tests may too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> objects_ = new List<GameObject>();
        static readonly List<KeyValuePair<Object, float>> toDestroy_ = new List<KeyValuePair<Object, float>>();
        static readonly List<Invocation> invokes_ = new List<Invocation>();
        static readonly Dictionary<(Type, string), MethodInfo> methods_ = new Dictionary<(Type, string), MethodInfo>();
        static readonly List<Action> mainThreadQueue_ = new List<Action>();

        class Invocation { public MonoBehaviour Owner; public string Method; public float At; public float Repeat; }

        /// Exceptions thrown by callbacks are logged, as Unity does, and kept for those who check.
        public static readonly List<Exception> Exceptions = new List<Exception>();

        internal static void Register(GameObject go) { objects_.Add(go); }
        internal static IEnumerable<GameObject> AllObjects() { return objects_.Where(g => !g.destroyed_ && !g.isPrefab_).ToArray(); }
        public static IEnumerable<GameObject> RootObjects() { return AllObjects().Where(g => g.transform.parent == null); }

        /// Runs an action on the frame loop's thread at the start of the next frame.
        public static void RunOnMainThread(Action action) { lock (mainThreadQueue_) mainThreadQueue_.Add(action); }

        internal static MethodInfo Find(Type type, string method)
        {
            if (!methods_.TryGetValue((type, method), out MethodInfo m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods_[(type, method)] = m;
            }
            return m;
        }

        internal static void Call(Behaviour b, string method)
        {
            MethodInfo m = Find(b.GetType(), method);
            if (m == null) return;
            try
            {
                object result = m.Invoke(b, null);
                if (result is IEnumerator routine && b is MonoBehaviour mb && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        static IEnumerable<Behaviour> ActiveBehaviours()
        {
            foreach (GameObject go in AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components_.ToArray())
                    if (c is Behaviour b && !b.destroyed_ && b.enabled && b.awoken_) yield return b;
            }
        }

        /// One frame of the player loop, `deltaTime` seconds after the last.
        public static void Tick(float deltaTime)
        {
            Time.Advance(deltaTime);
            Action[] queued;
            lock (mainThreadQueue_) { queued = mainThreadQueue_.ToArray(); mainThreadQueue_.Clear(); }
            foreach (Action a in queued)
            {
                try { a(); } catch (Exception e) { Report(e); }
            }

            // Tick calls no FixedUpdate, unlike Unity, which calls it on each fixed time step.
            Behaviour[] behaviours = ActiveBehaviours().ToArray();
            foreach (Behaviour b in behaviours)
                if (!b.started_ && b.isActiveAndEnabled && !b.destroyed_) { b.started_ = true; Call(b, "Start"); }
            foreach (Behaviour b in behaviours)
                if (b.started_ && b.isActiveAndEnabled && !b.destroyed_) Call(b, "Update");

            foreach (Invocation inv in invokes_.ToArray())
            {
                if (inv.At > Time.time || !invokes_.Contains(inv)) continue;
                if (inv.Owner.destroyed_) { invokes_.Remove(inv); continue; }
                if (inv.Repeat > 0) inv.At += inv.Repeat; else invokes_.Remove(inv);
                if (!inv.Owner.isActiveAndEnabled && inv.Repeat <= 0) continue;
                MethodInfo m = Find(inv.Owner.GetType(), inv.Method);
                try { m?.Invoke(inv.Owner, null); } catch (TargetInvocationException e) { Report(e.InnerException); }
            }

            // Coroutines step only for the behaviours in this frame's list, which keeps only
            // enabled ones, so a disabled behaviour's coroutines pause here; in Unity they keep
            // running until its game object is deactivated.
            foreach (Behaviour b in behaviours)
                if (b is MonoBehaviour mb && !mb.destroyed_)
                    foreach (Coroutine c in mb.coroutines_.ToArray()) c.Step();

            foreach (Behaviour b in behaviours)
                if (b.started_ && b.isActiveAndEnabled && !b.destroyed_) Call(b, "LateUpdate");

            foreach (var pair in toDestroy_.ToArray())
            {
                if (pair.Value > Time.time) continue;
                toDestroy_.Remove(pair);
                DestroyNow(pair.Key);
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            toDestroy_.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed_) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) go.DisableHierarchy();
                DestroyTree(go);
                go.transform.DetachSilently();
                return;
            }
            if (obj is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c is Behaviour b && b.gameObject.activeInHierarchy) b.Deactivate();
                EndComponent(c);
                c.gameObject.components_.Remove(c);
                return;
            }
            obj.destroyed_ = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children_.ToArray()) DestroyTree(child.gameObject);
            foreach (Component c in go.components_.ToArray()) EndComponent(c);
            go.destroyed_ = true;
            objects_.Remove(go);
        }

        static void EndComponent(Component c)
        {
            if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); CancelInvoke(mb, null); }
            if (c is Behaviour b && b.awoken_) Call(b, "OnDestroy");
            c.destroyed_ = true;
        }

        /// Ends every object not kept by DontDestroyOnLoad, as loading a scene does.
        public static void UnloadScene()
        {
            foreach (GameObject go in RootObjects().ToArray())
                if (!go.keep_) DestroyNow(go);
        }

        /// Ends every object: a fresh engine, for tests.
        public static void Reset()
        {
            foreach (GameObject go in objects_.Where(g => g.transform.parent == null).ToArray()) DestroyNow(go);
            objects_.Clear();
            toDestroy_.Clear();
            invokes_.Clear();
            Exceptions.Clear();
            lock (mainThreadQueue_) mainThreadQueue_.Clear();
            SceneManagement.SceneManager.Reset();
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            invokes_.Add(new Invocation { Owner = owner, Method = method, At = Time.time + delay, Repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invokes_.RemoveAll(i => i.Owner == (object)owner && (method == null || i.Method == method));
        }
        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return invokes_.Any(i => i.Owner == (object)owner && (method == null || i.Method == method));
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds_;
        public WaitForSeconds(float seconds) { seconds_ = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until_;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; until_ = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until_; } }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate_;
        public WaitUntil(Func<bool> predicate) { predicate_ = predicate; }
        public override bool keepWaiting { get { return !predicate_(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate_;
        public WaitWhile(Func<bool> predicate) { predicate_ = predicate; }
        public override bool keepWaiting { get { return predicate_(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;
        internal void Complete()
        {
            isDone = true;
            progress = 1f;
            completed?.Invoke(this);
        }
    }

    /// A running coroutine: a stack of enumerators, stepped once a frame while what it waits
    /// for is met.
    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner_;
        readonly Stack<IEnumerator> stack_ = new Stack<IEnumerator>();
        readonly IEnumerator root_;
        object waiting_;
        float waitUntil_;
        internal string methodName_;
        internal bool done_;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            owner_ = owner;
            root_ = routine;
            stack_.Push(routine);
        }

        internal bool Runs(IEnumerator routine) { return root_ == routine; }

        internal void Stop()
        {
            done_ = true;
            owner_.coroutines_.Remove(this);
        }

        bool Waiting()
        {
            switch (waiting_)
            {
                case null: return false;
                case WaitForSeconds _: return Time.time < waitUntil_;
                case Coroutine c: return !c.done_;
                case AsyncOperation op: return !op.isDone;
                case CustomYieldInstruction cy: return cy.keepWaiting;
                // WaitForEndOfFrame and WaitForFixedUpdate land here and count as met, so the
                // coroutine resumes in the next frame's coroutine pass; Unity resumes the first at
                // the end of the same frame and the second after the next fixed step.
                default: return false;
            }
        }

        internal void Step()
        {
            if (done_ || Waiting()) return;
            waiting_ = null;
            while (stack_.Count > 0)
            {
                IEnumerator top = stack_.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Engine.Report(e);
                    Stop();
                    return;
                }
                if (done_) return;
                if (!more) { stack_.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { stack_.Push(nested); continue; }
                if (y is CustomYieldInstruction cy && !cy.keepWaiting) continue;
                if (y is WaitForSeconds w) waitUntil_ = Time.time + w.seconds_;
                if (y is Coroutine c && c.done_) continue;
                waiting_ = y;
                return;
            }
            Stop();
        }
    }

    public static class Time
    {
        static readonly System.Diagnostics.Stopwatch clock_ = System.Diagnostics.Stopwatch.StartNew();
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// fixedTime and smoothDeltaTime only mirror time and deltaTime here, whereas in Unity
        /// fixedTime is the time of the latest fixed step and smoothDeltaTime is smoothed over
        /// frames.
        /// </summary>
        public static float fixedTime { get { return time; } }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float maximumDeltaTime { get; set; } = 0.3333f;
        public static int frameCount { get; private set; }
        /// <summary>
        /// Never lower than unscaledTime, so a Tick with a large deltaTime pushes it ahead of the
        /// wall clock, while Unity reads only the real clock.
        /// </summary>
        public static float realtimeSinceStartup { get { return Math.Max((float)clock_.Elapsed.TotalSeconds, unscaledTime); } }
        public static double timeAsDouble { get { return time; } }

        /// <summary>
        /// maximumDeltaTime is not applied here: Tick(1f) at timeScale 1 adds 1 to time, whereas
        /// Unity would cap deltaTime at maximumDeltaTime, about 0.333.
        /// </summary>
        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
        }
    }
}
