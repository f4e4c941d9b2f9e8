// The game engine's stand-in: objects, GameObjects, components and behaviours, written from how
// the game's scripts use them. It runs the scripts for real; it draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private string _name = "";
        internal bool destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }

        /// <summary>A destroyed object compares equal to null, as a scene object that is gone.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return (object)o != null && !o.destroyed; }

        public static Object Instantiate(Object original)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            return World.Clone(source, source.transform.position, source.transform.rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            return World.Clone(source, position, rotation);
        }

        /// <summary>Destroys at the end of the frame.</summary>
        public static void Destroy(Object obj) { if (obj) World.pendingDestroy.Add(obj); }

        public static void DestroyImmediate(Object obj) { World.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
            // The root of the hierarchy is marked even when obj is a child, whereas Unity only
            // honours DontDestroyOnLoad on root objects and warns about the rest.
            go.transform.root.gameObject.keep = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] found = FindObjectsOfType(type);
            return found.Length > 0 ? found[0] : null;
        }

        /// <summary>Returns an array of the asked type, live scene objects only.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (Component c in World.components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c) && c.gameObject.inScene && c.gameObject.activeInHierarchy) found.Add(c);
            }
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return (Object[])result;
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool selfActive = true;
        internal bool prefab;
        internal bool keep;
        private Transform _transform;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            World.gameObjects.Add(this);
            _transform = new Transform { gameObject = this };
            components.Add(_transform);
            World.components.Add(_transform);
        }

        public Transform transform { get { return _transform; } }

        internal GameObject rootObject { get { return _transform.root.gameObject; } }

        /// <summary>Not part of a prefab and not destroyed.</summary>
        internal bool inScene { get { return !destroyed && !rootObject.prefab; } }

        public bool activeSelf { get { return selfActive; } }

        public bool activeInHierarchy
        {
            get { return selfActive && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // Only activation is passed on to World; deactivating sends no OnDisable in this stub,
            // whereas Unity calls OnDisable on the object's scripts.
            if (value == selfActive) return;
            bool was = activeInHierarchy;
            selfActive = value;
            if (!was && activeInHierarchy) World.Activated(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            World.components.Add(c);
            World.Added(c);
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in components) if (!c.destroyed && c is T t) return t;
            return null;
        }

        public T[] GetComponents<T>() where T : class
        {
            List<T> found = new List<T>();
            foreach (Component c in components) if (!c.destroyed && c is T t) found.Add(t);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>() where T : class
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>This object's and its active descendants' components of the type.</summary>
        public T[] GetComponentsInChildren<T>() where T : class
        {
            List<T> found = new List<T>();
            Collect(this, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, List<T> found) where T : class
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components) if (!c.destroyed && c is T t) found.Add(t);
            foreach (Transform child in go._transform) Collect(child.gameObject, found);
        }

        /// <summary>
        /// This is a plain string comparison, so a tag that is not defined just gives false here,
        /// whereas Unity reports an error for it.
        /// </summary>
        public bool CompareTag(string tag) { return this.tag == tag; }

        /// <summary>Calls the named method on every script of this object, with the value when it takes one.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour && !c.destroyed && World.Send(c, methodName, value)) received = true;
            }
            // A missing receiver is logged as an ordinary message here, whereas Unity reports it
            // as an error.
            if (!received) Debug.Log("SendMessage " + methodName + " has no receiver!");
        }

        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
    }

    public class Component : Object
    {
        internal GameObject gameObject_;
        internal bool awoken;

        public GameObject gameObject { get { return gameObject_; } internal set { gameObject_ = value; } }
        public Transform transform { get { return gameObject_.transform; } }
        public override string name { get { return gameObject_.name; } set { gameObject_.name = value; } }
        public string tag { get { return gameObject_.tag; } set { gameObject_.tag = value; } }

        public T GetComponent<T>() where T : class { return gameObject_.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : class { return gameObject_.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() where T : class { return gameObject_.GetComponentsInChildren<T>(); }
        public bool CompareTag(string tag) { return gameObject_.CompareTag(tag); }
        public void SendMessage(string methodName, object value = null) { gameObject_.SendMessage(methodName, value); }

        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                // Only enabling sends a message in this stub; setting enabled to false calls no
                // OnDisable, whereas Unity calls it.
                if (value == _enabled) return;
                _enabled = value;
                if (value && awoken && gameObject.activeInHierarchy && gameObject.inScene) World.Send(this, "OnEnable", null);
            }
        }
    }

    public class Coroutine { }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>Runs the first step at once; the rest follow frame by frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) { return World.StartRoutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            IEnumerator routine = (IEnumerator)World.Call(this, methodName, value, true);
            return World.StartRoutine(this, routine, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            foreach (World.Routine r in World.routines) if (r.owner == this && r.name == methodName) r.done = true;
        }
    }

    public class Transform : Component, IEnumerable
    {
        private Transform _parent;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + _parent.rotation * localPosition; }
            set { localPosition = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 right { get { return rotation * Vector3.right; } }

        /// <summary>Setting the parent keeps the world pose.</summary>
        public Transform parent
        {
            get { return _parent; }
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                SetParentLocal(value);
                position = p;
                rotation = r;
            }
        }

        internal void SetParentLocal(Transform value)
        {
            if (_parent != null) _parent.children.Remove(this);
            _parent = value;
            if (value != null) value.children.Add(this);
        }

        public Transform root { get { return _parent == null ? this : _parent.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public Transform FindChild(string name)
        {
            foreach (Transform child in children) if (child.name == name) return child;
            return null;
        }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(direction);
        }

        public void LookAt(Transform target) { LookAt(target.position); }
    }
}
