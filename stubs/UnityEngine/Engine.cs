// Stand-in for Unity's engine loop (host-facing): frames on a simulated clock, run as tasks on one
// main-thread TaskScheduler; lifecycle (Awake, OnEnable, Start, Update, OnDisable, OnDestroy),
// coroutines, animator events, deferred destroys and scene loads.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();          // scene objects, creation order
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();  // scene behaviours, creation order
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<Animator> Animators = new List<Animator>();             // with a pending event
        internal static int _prefabDepth;
        static readonly List<MonoBehaviour> _pendingWake = new List<MonoBehaviour>();
        static readonly List<Object> _toDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        static int _buildDepth, _pendingScene = -1;
        static MainThread _scheduler = new MainThread();

        /// <summary>Exceptions thrown by lifecycle methods and coroutines (logged, the frame goes on, as in Unity).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>The main-thread scheduler frames run on (TaskScheduler.Current inside a frame).</summary>
        public static TaskScheduler Scheduler => _scheduler;

        /// <summary>Runs one frame of dt seconds: advances the clock, runs queued main-thread tasks, the frame, and what the frame queued.</summary>
        public static void Step(float dt)
        {
            Time.deltaTime = dt;
            Time.Now += dt;
            Time.frameCount++;
            _scheduler.Thread = Environment.CurrentManagedThreadId;
            _scheduler.RunAll();
            var frame = new Task(Frame);
            frame.Start(_scheduler);
            _scheduler.RunAll();
            if (frame.Exception != null) Report(frame.Exception.InnerException);
        }

        /// <summary>Runs an input handler at once as a main-thread task, as a frame would, so the continuations it makes come back to the main thread.</summary>
        public static void Invoke(System.Action action)
        {
            _scheduler.Thread = Environment.CurrentManagedThreadId;
            var task = new Task(action);
            task.RunSynchronously(_scheduler);
            if (task.Exception != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(task.Exception.InnerException).Throw();
        }

        /// <summary>Builds a scene or hierarchy: Awake/OnEnable wait until build (and any outer Build) returns.</summary>
        public static void Build(System.Action build)
        {
            _buildDepth++;
            try { build(); }
            finally
            {
                if (--_buildDepth == 0)
                {
                    var pending = _pendingWake.ToArray();
                    _pendingWake.Clear();
                    foreach (var mb in pending) Wake(mb);
                }
            }
        }

        /// <summary>Destroys every object and resets clock, input, prefs (reloaded from GAME_PREFS_FILE if set), quit flag and sceneLoaded handlers.</summary>
        public static void Reset()
        {
            foreach (var go in Objects.ToArray()) if (go.transform._parent == null) DestroyNow(go);
            Objects.Clear(); Behaviours.Clear(); Coroutines.Clear(); Animators.Clear();
            _pendingWake.Clear(); _toDestroy.Clear(); Exceptions.Clear();
            _buildDepth = _prefabDepth = 0;
            _pendingScene = -1;
            _scheduler = new MainThread();
            Time.Now = 0; Time.deltaTime = 0; Time.frameCount = 0;
            Input.Reset();
            PlayerPrefs.Reset();
            Application.isQuitting = false;
            SceneManager.Reset();
        }

        static void Frame()
        {
            Input.NextFrame();
            var list = Behaviours.ToArray();
            foreach (var mb in list)
                if (!mb._started && mb._onEnabled && !mb._destroyed) { mb._started = true; Call(mb, "Start"); }
            // Start and Update are the only per-frame methods called here, so LateUpdate and
            // FixedUpdate never run, unlike Unity, which calls them every frame or physics step.
            foreach (var mb in list)
                if (mb._started && mb._onEnabled && !mb._destroyed) Call(mb, "Update");
            Resume(false);
            foreach (var a in Animators.ToArray())
            {
                if (!a._pending || Time.Now + 1e-5 < a._eventAt) continue;
                a._pending = false;
                if (a && a.isActiveAndEnabled && a._eventMethod != null) Run(() => a.gameObject.SendMessage(a._eventMethod));
            }
            Animators.RemoveAll(a => !a._pending);
            Resume(true);
            // Pending destroys run after the end-of-frame coroutines resumed just above, whereas
            // Unity destroys objects before rendering, so before WaitForEndOfFrame coroutines
            // resume.
            while (_toDestroy.Count > 0)
            {
                var batch = _toDestroy.ToArray();
                _toDestroy.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
            if (_pendingScene >= 0) LoadScene();
            Objects.RemoveAll(o => o._destroyed);
            Behaviours.RemoveAll(b => b._destroyed);
            Coroutines.RemoveAll(c => !c.Alive);
        }

        static void Resume(bool endOfFrame)
        {
            foreach (var c in Coroutines.ToArray())
            {
                if (!c.Alive || (c.Wait is WaitForEndOfFrame) != endOfFrame) continue;
                if (!endOfFrame && (c.Frame >= Time.frameCount || Time.Now + 1e-5 < c.ResumeAt || c.Wait is Coroutine w && !w.Done)) continue;
                Advance(c);
            }
        }

        internal static void Advance(Coroutine c)
        {
            while (c.Alive)
            {
                var e = c.Stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Report(ex); c.Done = true; return; }
                if (!more)
                {
                    c.Stack.Pop();
                    if (c.Stack.Count == 0) c.Done = true;
                    continue;
                }
                if (e.Current is IEnumerator nested) { c.Stack.Push(nested); continue; }
                c.Wait = e.Current;
                c.Frame = Time.frameCount;
                c.ResumeAt = e.Current is WaitForSeconds s ? Time.Now + s.Seconds : 0;
                return;
            }
        }

        static void LoadScene()
        {
            int index = _pendingScene;
            _pendingScene = -1;
            foreach (var go in Objects.ToArray())
                if (!go._destroyed && !go._keep && go.transform._parent == null) DestroyNow(go);
            Build(() => SceneManager.Loaded(index));
        }

        internal static void RequestScene(int index) => _pendingScene = index;

        // ---- lifecycle ----

        internal static void Added(Component c)
        {
            if (!(c is MonoBehaviour mb) || !c.gameObject._inScene) return;
            Behaviours.Add(mb);
            if (_buildDepth > 0) _pendingWake.Add(mb);
            else Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (mb._destroyed || !mb.gameObject.activeInHierarchy) return;
            if (!mb._awoken) { mb._awoken = true; Call(mb, "Awake"); }
            if (mb.enabled && !mb._onEnabled && !mb._destroyed && mb.gameObject.activeInHierarchy)
            {
                mb._onEnabled = true;
                Call(mb, "OnEnable");
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            mb._gen++;
            if (!mb._onEnabled) return;
            mb._onEnabled = false;
            Call(mb, "OnDisable");
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (!go._inScene || go._destroyed) return;
            foreach (var mb in go._components.OfType<MonoBehaviour>().ToArray())
            {
                if (go.activeInHierarchy != active) return;
                if (!active) Disable(mb);
                else if (_buildDepth > 0) _pendingWake.Add(mb);
                else Wake(mb);
            }
            foreach (var child in go.transform._children.ToArray())
                if (child.gameObject._activeSelf) ActiveChanged(child.gameObject, active);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!mb._awoken || !mb.gameObject.activeInHierarchy || mb._destroyed) return;
            if (mb.enabled && !mb._onEnabled) { mb._onEnabled = true; Call(mb, "OnEnable"); }
            else if (!mb.enabled && mb._onEnabled) { mb._onEnabled = false; Call(mb, "OnDisable"); }
        }

        internal static void Destroy(Object obj)
        {
            if (obj != null && !_toDestroy.Contains(obj)) _toDestroy.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                var tree = new List<GameObject>();
                Collect(go, tree);
                var comps = tree.SelectMany(g => g._components.OfType<MonoBehaviour>()).ToArray();
                foreach (var mb in comps) Disable(mb);
                foreach (var mb in comps) if (mb._awoken) Call(mb, "OnDestroy");
                go.transform._parent?._children.Remove(go.transform);
                foreach (var g in tree)
                {
                    g._destroyed = true;
                    foreach (var c in g._components) c._destroyed = true;
                }
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    if (mb._awoken) Call(mb, "OnDestroy");
                }
                c.gameObject._components.Remove(c);
                c._destroyed = true;
            }
            else obj._destroyed = true;
        }

        static void Collect(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (var child in go.transform._children) Collect(child.gameObject, tree);
        }

        // ---- reflection ----

        /// <summary>A parameterless instance method of any access level, declared on the type or a base (most derived first).</summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = (type, name);
            if (_methods.TryGetValue(key, out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(Component); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0);
            return _methods[key] = m;
        }

        static void Call(MonoBehaviour mb, string name)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m != null) Run(() => m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null));
        }

        static void Run(System.Action a)
        {
            try { a(); }
            catch (Exception e) { Report(e); }
        }

        static void Report(Exception e)
        {
            Exceptions.Add(e);
            Console.WriteLine("Exception: " + e);
        }

        sealed class MainThread : TaskScheduler
        {
            readonly ConcurrentQueue<Task> _queue = new ConcurrentQueue<Task>();
            internal int Thread;
            protected override void QueueTask(Task task) => _queue.Enqueue(task);
            protected override bool TryExecuteTaskInline(Task task, bool queued) => Environment.CurrentManagedThreadId == Thread && TryExecuteTask(task);
            protected override IEnumerable<Task> GetScheduledTasks() => _queue.ToArray();
            internal void RunAll() { while (_queue.TryDequeue(out var t)) TryExecuteTask(t); }
        }
    }
}
