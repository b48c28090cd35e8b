// Stand-in for the Unity engine's object model: objects, game objects, components and transforms.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private string _name;
        internal bool Destroyed;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.Destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && !this;
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            // Uses the short type name, where Unity's ToString gives the full name with its
            // namespace, such as UnityEngine.Transform.
            return name + " (" + GetType().Name + ")";
        }

        public static void DestroyImmediate(Object o)
        {
            Engine.DestroyNow(o);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.Find<T>();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.FindAll<T>();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        private bool _activeSelf = true;

        public Transform transform { get; private set; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            Components.Add(transform);
            Engine.Register(this);
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get { return _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            if (value && activeInHierarchy) Engine.WakeTree(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            Components.Add(component);
            Engine.Added(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (var c in Components)
                if (c is T t && c) return t;
            return default(T);
        }

        /// <summary>Active objects only, self included, depth first.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(found);
            return found.ToArray();
        }

        private void Collect<T>(List<T> found)
        {
            foreach (var c in Components)
                if (c is T t && c) found.Add(t);
            foreach (var child in transform.Children)
                if (child.gameObject.activeSelf) child.gameObject.Collect(found);
        }

        /// <summary>Calls the method, private too, on each MonoBehaviour of the object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            bool found = false;
            foreach (var c in Components.ToArray())
            {
                var m = c is MonoBehaviour && c ? Receiver(c.GetType(), methodName, value != null) : null;
                if (m == null) continue;
                found = true;
                Engine.Invoke(() => m.Invoke(c, m.GetParameters().Length == 1 ? new[] { value } : null));
            }
            if (!found) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        private static System.Reflection.MethodInfo Receiver(Type type, string methodName, bool hasValue)
        {
            const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                                                         System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(flags))
                    if (m.Name == methodName && (m.GetParameters().Length == 0 || (m.GetParameters().Length == 1 && hasValue)))
                        return m;
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }

        public void SendMessage(string methodName, object value = null)
        {
            gameObject.SendMessage(methodName, value);
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool Awoken;
        internal bool Started;
        internal readonly Dictionary<string, Action> Calls = new Dictionary<string, Action>();
    }

    public class Transform : Component
    {
        private Transform _parent;
        internal readonly List<Transform> Children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        /// <summary>Keeps the local position.</summary>
        public Transform parent
        {
            get { return _parent; }
            set
            {
                // Unlike Unity, whose parent setter keeps the world position by changing the local
                // one, this keeps localPosition, so the world position shifts with the new
                // parent's position.
                if (!ReferenceEquals(_parent, null)) _parent.Children.Remove(this);
                _parent = value;
                if (!ReferenceEquals(value, null)) value.Children.Add(this);
            }
        }

        /// <summary>The parent's world position plus the local position.</summary>
        public Vector3 position
        {
            // Adds positions only, ignoring parent rotation; in Unity a rotated parent also turns
            // its children's offsets.
            get { return (_parent ? _parent.position : Vector3.zero) + localPosition; }
            set { localPosition = value - (_parent ? _parent.position : Vector3.zero); }
        }

        public Quaternion rotation
        {
            // Just the local rotation, where Unity's rotation combines the parents' rotations with
            // it.
            get { return localRotation; }
            set { localRotation = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public int childCount
        {
            get { return Children.Count; }
        }

        public Transform GetChild(int index)
        {
            return Children[index];
        }

        /// <summary>Moves along the object's own rotation.</summary>
        public void Translate(Vector3 translation)
        {
            localPosition += localRotation * translation;
        }
    }
}
