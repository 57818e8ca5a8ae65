// Stand-in for the engine's GameObject and Transform: an object tree without rendering. Scenes and
// prefabs are not written, so Transform.Find creates the children missing along a path and
// GetComponent adds the component an object lacks; GameObject.Find stays strict.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private readonly Transform _transform;
        private bool _active = true;
        internal bool keepOnLoad;
        internal bool isAsset;

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            _transform = new Transform();
            _transform.go = this;
            components.Add(_transform);
            if (!asset) EngineHost.roots.Add(this);
        }

        public Transform transform { get { return _transform; } }
        public bool activeSelf { get { return _active; } }

        public bool activeInHierarchy
        {
            get { return _active && !destroyed && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (_active == value) return;
            bool was = activeInHierarchy;
            _active = value;
            if (!was && activeInHierarchy) EngineHost.OnActivated(this);
            if (was && !activeInHierarchy) EngineHost.OnDeactivated(this);
        }

        public T GetComponent<T>()
        {
            Component c = GetComponent(typeof(T));
            return c is T ? (T)(object)c : default(T);
        }

        // Lenient: an object lacking the component gets one, as the missing prefab would have had.
        internal Component GetComponent(Type type)
        {
            Component c = FindComponent(type);
            if (c != null) return c;
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) return null;
            // Unity's GetComponent returns null here instead of adding the component.
            return AddComponent(type);
        }

        internal Component FindComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            Component c = FindInChildren(typeof(T));
            // When nothing is found in the active children, this falls back to the lenient
            // GetComponent, which adds the component even to an inactive object; Unity returns
            // null.
            if (c == null) return GetComponent<T>();
            return (T)(object)c;
        }

        private Component FindInChildren(Type type)
        {
            if (!activeInHierarchy) return null;
            Component c = FindComponent(type);
            if (c != null) return c;
            foreach (Transform child in _transform.children)
            {
                c = child.gameObject.FindInChildren(type);
                if (c != null) return c;
            }
            return null;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !isAsset) EngineHost.Register(mb);
            return c;
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!EngineHost.Deliver(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
        }

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            for (Transform t = _transform; t != null; t = t.parent)
                received |= EngineHost.Deliver(t.gameObject, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessageUpwards " + methodName + " has no receiver above " + name);
        }

        // Strict: a name or a path ("UI Root/BattleField") of an active object, else null.
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string[] parts = name.Trim('/').Split('/');
            if (parts.Length > 1)
            {
                foreach (GameObject root in EngineHost.roots.ToArray())
                {
                    if (root.name != parts[0] || !root.activeInHierarchy) continue;
                    Transform t = root.transform;
                    for (int i = 1; i < parts.Length && t != null; i++) t = t.FindChild(parts[i]);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (GameObject root in EngineHost.roots.ToArray())
            {
                GameObject found = FindByName(root, name);
                if (found != null) return found;
            }
            return null;
        }

        private static GameObject FindByName(GameObject go, string name)
        {
            if (!go.activeInHierarchy) return null;
            if (go.name == name) return go;
            foreach (Transform child in go._transform.children.ToArray())
            {
                GameObject found = FindByName(child.gameObject, name);
                if (found != null) return found;
            }
            return null;
        }

        // Copies the object, its children and its components (fresh instances with the same field
        // values); the copy starts at the scene's root, as Instantiate(original) does.
        internal GameObject Clone(Transform parent, bool rename)
        {
            GameObject copy = new GameObject(rename ? name + "(Clone)" : name);
            copy._active = _active;
            copy._transform.localPosition = _transform.localPosition;
            copy._transform.localScale = _transform.localScale;
            if (parent != null) copy._transform.parent = parent;
            foreach (Component c in components)
            {
                if (c is Transform) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                // Every instance field, private or not, is copied as it stands, so a reference to
                // the original's own children or components still points at the original. Unity
                // copies serialized fields only and redirects such references to the matching
                // copies.
                CopyFields(c, n);
                n.go = copy;
                copy.components.Add(n);
            }
            foreach (Transform child in _transform.children) child.gameObject.Clone(copy._transform, false);
            foreach (Component c in copy.components)
                if (c is MonoBehaviour) EngineHost.Register((MonoBehaviour)c);
            return copy;
        }

        private static void CopyFields(Component from, Component to)
        {
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(to, f.GetValue(from));
        }
    }

    public sealed class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;

        /// <summary>
        /// Only a local position and scale exist here, with no rotation or world-space values,
        /// unlike the engine's Transform.
        /// </summary>
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value); }
        }

        /// <summary>
        /// A new parent leaves localPosition and localScale unchanged. Unity's parent setter and
        /// SetParent(parent) instead keep the world position, changing the local values.
        /// </summary>
        public void SetParent(Transform value)
        {
            if (_parent == value) return;
            bool was = gameObject.activeInHierarchy;
            if (_parent != null) _parent.children.Remove(this);
            else EngineHost.roots.Remove(gameObject);
            _parent = value;
            if (_parent != null) _parent.children.Add(this);
            else if (!gameObject.isAsset) EngineHost.roots.Add(gameObject);
            bool now = gameObject.activeInHierarchy;
            if (!was && now) EngineHost.OnActivated(gameObject);
            if (was && !now) EngineHost.OnDeactivated(gameObject);
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        internal Transform FindChild(string name)
        {
            foreach (Transform c in children)
                if (c.gameObject.name == name) return c;
            return null;
        }

        // Lenient: the children missing along the path are created (active, empty).
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = t.FindChild(part);
                if (next == null)
                {
                    // Unity's Transform.Find returns null for a missing child instead of creating
                    // it.
                    GameObject child = new GameObject(part, gameObject.isAsset);
                    child.transform.SetParent(t);
                    next = child.transform;
                }
                t = next;
            }
            return t;
        }
    }
}
