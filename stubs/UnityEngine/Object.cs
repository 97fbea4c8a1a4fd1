// Stand-in for Unity's engine: the object model (Object, GameObject, Component, Transform,
// Behaviour, MonoBehaviour, ScriptableObject). Lifecycle and frames are driven by Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;
        string _name;

        public virtual string name { get => _name; set => _name = value; }

        // Unity's "destroyed equals null".
        public static bool operator ==(Object a, Object b)
        {
            if (a is null) return b is null || b._destroyed;
            if (b is null) return a._destroyed;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// The type is given by its short name, as in "Player (GameObject)", where Unity prints the
        /// full name, "Player (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => $"{name} ({GetType().Name})";

        public static GameObject Instantiate(GameObject original) => Instantiate(original, null, false);

        /// <summary>Copies a prefab (GameObject.Prefab) by re-running its builder.</summary>
        public static GameObject Instantiate(GameObject prefab, Transform parent, bool worldPositionStays)
        {
            // Only objects made by GameObject.Prefab can be copied here, by re-running their
            // builder, and any other object throws, unlike Unity, which clones any GameObject or
            // component.
            if (prefab?._builder == null)
                throw new NotSupportedException("Instantiate needs a prefab made by GameObject.Prefab: " + prefab);
            GameObject copy = null;
            Engine.Build(() =>
            {
                copy = prefab._builder();
                copy.name = prefab.name + "(Clone)";
                if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
            });
            return copy;
        }

        /// <summary>Deferred to the end of the frame.</summary>
        public static void Destroy(Object obj) => Engine.Destroy(obj);

        public static void DontDestroyOnLoad(GameObject target) => target.transform.root.gameObject._keep = true;

        /// <summary>Components of live, active scene objects.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (var go in Engine.Objects)
            {
                if (go._destroyed || !go.activeInHierarchy) continue;
                found.AddRange(go._components.OfType<T>());
            }
            return found.ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal readonly bool _inScene;
        internal bool _keep, _activeSelf = true;
        internal Func<GameObject> _builder;

        public GameObject(string name)
        {
            this.name = name;
            _inScene = Engine._prefabDepth == 0;
            transform = new Transform { _gameObject = this };
            _components.Add(transform);
            if (_inScene) Engine.Objects.Add(this);
        }

        /// <summary>Host: a prefab kept out of the scene; Instantiate re-runs build to make each copy.</summary>
        public static GameObject Prefab(string name, Func<GameObject> build)
        {
            GameObject go;
            Engine._prefabDepth++;
            try { go = build(); }
            finally { Engine._prefabDepth--; }
            go.name = name;
            go._builder = build;
            return go;
        }

        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform._parent == null || transform._parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (was != activeInHierarchy) Engine.ActiveChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (transform.GetType() == type) return transform;
                var t = (Transform)Activator.CreateInstance(type);
                t.CopyFrom(transform);
                _components[0] = transform = t;
                return t;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = this;
            _components.Add(c);
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in _components) if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type) => _components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => _components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(found);
            return found.ToArray();
        }

        void Collect<T>(List<T> found)
        {
            if (!activeInHierarchy) return;
            found.AddRange(_components.OfType<T>());
            foreach (var child in transform._children) child.gameObject.Collect(found);
        }

        /// <summary>Calls every component's method of that name (any access level).</summary>
        public void SendMessage(string methodName)
        {
            bool received = false;
            foreach (var c in _components.ToArray())
            {
                var m = Engine.FindMethod(c.GetType(), methodName);
                if (m == null) continue;
                received = true;
                m.Invoke(c, System.Reflection.BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            if (!received) Debug.LogError($"SendMessage {methodName} has no receiver! ({name})");
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;
        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject.transform;
        public override string name { get => _gameObject.name; set => _gameObject.name = value; }
        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
    }

    /// <summary>Parent and children; world position = parent's world position + localPosition (no rotation or scale).</summary>
    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion rotation { get; set; }

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent == null ? value : value - _parent.position;
        }

        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => _children.Count;
        public Transform GetChild(int index) => _children[index];

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 world = position;
            bool was = gameObject.activeInHierarchy;
            _parent?._children.Remove(this);
            _parent = parent;
            parent?._children.Add(this);
            if (worldPositionStays) position = world;
            if (was != gameObject.activeInHierarchy) Engine.ActiveChanged(gameObject, !was);
        }

        internal void CopyFrom(Transform t)
        {
            _gameObject = t._gameObject;
            _parent = t._parent;
            if (_parent != null) _parent._children[_parent._children.IndexOf(t)] = this;
            _children.AddRange(t._children);
            foreach (var c in _children) c._parent = this;
            localPosition = t.localPosition;
            localScale = t.localScale;
            rotation = t.rotation;
        }
    }

    public class RectTransform : Transform { }

    public class Behaviour : Component
    {
        bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb) Engine.EnabledChanged(mb);
            }
        }

        public bool isActiveAndEnabled => _enabled && _gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken, _started, _onEnabled;
        internal int _gen;  // bumped when its coroutines must stop

        /// <summary>Runs to the first yield now; stops when the object is deactivated or destroyed.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            var c = new Coroutine { Owner = this, Gen = _gen };
            c.Stack.Push(routine);
            Engine.Coroutines.Add(c);
            Engine.Advance(c);
            return c;
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// The object is only constructed here, whereas Unity also calls the ScriptableObject's
        /// Awake and OnEnable when creating it.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour Owner;
        internal int Gen, Frame;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Wait;
        internal double ResumeAt;
        internal bool Done;
        internal bool Alive => !Done && Gen == Owner._gen && !Owner._destroyed;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame { }
}
