// Stand-in for UnityEngine's GameObject: components, activation, hierarchy path lookup and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Builds each object with a Transform or RectTransform as its first component, registers
    /// non-asset objects with CoreScene, and hands component adding, messages and Find to
    /// CoreScene.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(false, name, null)
        {
        }

        // A RectTransform among the types replaces the Transform.
        public GameObject(string name, params Type[] components) : this(false, name, components)
        {
        }

        GameObject(bool asset, string name, Type[] components)
        {
            this.name = name;
            m_IsAsset = asset;
            bool rect = false;
            if (components != null)
            {
                foreach (Type t in components)
                {
                    rect |= t != null && typeof(RectTransform).IsAssignableFrom(t);
                }
            }
            Transform transform = rect ? new RectTransform() : new Transform();
            transform.m_GameObject = this;
            m_Transform = transform;
            m_Components.Add(transform);
            if (!asset)
            {
                CoreScene.s_Objects.Add(this);
            }
            if (components != null)
            {
                foreach (Type t in components)
                {
                    if (t != null && !typeof(Transform).IsAssignableFrom(t))
                    {
                        AddComponent(t);
                    }
                }
            }
        }

        /// <summary>
        /// In Unity every GameObject has a Transform, but this one leaves transform null, has no
        /// components and is not registered with the scene.
        /// </summary>
        GameObject(string name, bool bare)
        {
            this.name = name;
        }

        // A prefab-like object outside the scene: it gets no messages and no lookup finds it;
        // Instantiate turns a copy of it into a scene object.
        internal static GameObject CreateAsset(string name, params Type[] components)
        {
            return new GameObject(true, name, components);
        }

        internal static GameObject CreateBare(string name)
        {
            return new GameObject(name, true);
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public bool isStatic { get; set; }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get { return !m_IsAsset && ActiveTree; }
        }

        internal bool ActiveTree
        {
            get
            {
                Transform parent = m_Transform.m_Parent;
                return m_ActiveSelf && (parent == null || parent.m_GameObject.ActiveTree);
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed)
            {
                return;
            }
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            if (was != activeInHierarchy)
            {
                CoreScene.ActiveChanged(this, !was);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return CoreScene.AddComponent(this, componentType);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T && !c.m_Destroyed)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in m_Components)
            {
                if (c is T && !c.m_Destroyed)
                {
                    found.Add((T)(object)c);
                }
            }
            return found.ToArray();
        }

        // Depth first over this object and its children; only active objects count.
        public T GetComponentInChildren<T>()
        {
            if (!ActiveTree)
            {
                return default(T);
            }
            T c = GetComponent<T>();
            if (c != null)
            {
                return c;
            }
            foreach (Transform child in m_Transform.m_Children)
            {
                c = child.m_GameObject.GetComponentInChildren<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default(T);
        }


        // This object, then its ancestors; only active objects count.
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (t.m_GameObject.ActiveTree)
                {
                    T c = t.m_GameObject.GetComponent<T>();
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return default(T);
        }

        public void SendMessage(string methodName)
        {
            CoreScene.SendMessage(this, methodName, null, false);
        }

        public void SendMessage(string methodName, object value)
        {
            CoreScene.SendMessage(this, methodName, value, true);
        }

        // A path "A/B/C" names root A, its child B and grandchild C; a single name matches any
        // active object. Leading and trailing slashes are ignored.
        public static GameObject Find(string name)
        {
            return CoreScene.Find(name);
        }
    }
}
