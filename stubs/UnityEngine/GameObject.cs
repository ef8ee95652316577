// Stand-in for the Unity engine (UnityEngine): GameObject, with its active state, tag, components and messages.
using System;
using System.Collections.Generic;
using StandIns;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool asset;
        [NonSerialized] bool active = true;
        [NonSerialized] Transform transformComponent;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            objectName = name;
            tag = "Untagged";
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            transformComponent = (Transform)Engine.Attach(this, rect ? typeof(RectTransform) : typeof(Transform));
            Engine.Register(this);
            foreach (Type t in components)
                if (t != typeof(RectTransform))
                    AddComponent(t);
        }

        public Transform transform => transformComponent;
        /// <summary>
        /// Any string is accepted as a tag here. Unity throws when a tag that is not defined in the
        /// project is set.
        /// </summary>
        public string tag { get; set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transformComponent.parent == null || transformComponent.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            bool before = activeInHierarchy;
            active = value;
            if (before != activeInHierarchy)
                Engine.ActiveChanged(this);
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && !(transformComponent is RectTransform))
            {
                transformComponent = Engine.ReplaceTransform(this);
                return transformComponent;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type) == null)
                    AddComponent(r.m_Type);
            Component c = Engine.Attach(this, type);
            Engine.Added(c);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t)
                    return t;
            return default;
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in components)
                if (c is T t)
                    results.Add(t);
        }

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy)
                return default;
            T own = GetComponent<T>();
            if (own != null)
                return own;
            foreach (Transform child in transformComponent)
            {
                T found = child.gameObject.GetComponentInChildren<T>();
                if (found != null)
                    return found;
            }
            return default;
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            results.Clear();
            CollectInChildren(results);
        }

        void CollectInChildren<T>(List<T> results)
        {
            if (!activeInHierarchy)
                return;
            foreach (Component c in components)
                if (c is T t)
                    results.Add(t);
            foreach (Transform child in transformComponent)
                child.gameObject.CollectInChildren(results);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transformComponent; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy)
                    continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default;
        }

        public void SendMessage(string methodName) => Engine.SendMessage(this, methodName, null, false);

        public void SendMessage(string methodName, object value) => Engine.SendMessage(this, methodName, value, true);

        /// <summary>
        /// The name is matched whole. Unity treats a name containing '/' as a path through the
        /// hierarchy, which this stub does not do.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.SceneObjects)
                if (go.activeInHierarchy && go.name == name)
                    return go;
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.SceneObjects)
                if (go.activeInHierarchy && go.tag == tag)
                    return go;
            return null;
        }
    }
}
