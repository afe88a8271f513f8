// Stand-in for the Unity engine, which these machines don't have: objects, game objects and their
// components, as far as the game's scripts and the host use them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// This is true for any non-null reference in this stub, unlike Unity, where an object that
        /// has been destroyed also tests false.
        /// </summary>
        public static implicit operator bool(Object obj)
        {
            return obj != null;
        }
    }

    public class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();
        readonly List<GameObject> children = new List<GameObject>();
        readonly GameObject parent;
        bool active = true;

        /// <summary>
        /// The host builds the scene's hierarchy through parent.
        /// </summary>
        public GameObject(string name, GameObject parent = null)
        {
            this.name = name;
            this.parent = parent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
        }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy { get { return active && (parent == null || parent.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            active = value;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Searches this object and then its children, depth first, active or not.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < children.Count; i++)
            {
                found = children[i].GetComponentInChildren<T>();
            }
            return found;
        }

        /// <summary>
        /// The components of the active objects from this one down, depth first.
        /// </summary>
        public List<T> GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            if (activeInHierarchy)
            {
                foreach (Component component in components)
                {
                    if (component is T match)
                    {
                        found.Add(match);
                    }
                }
                foreach (GameObject child in children)
                {
                    found.AddRange(child.GetComponentsInChildren<T>());
                }
            }
            return found;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.name = name;
            component.gameObject = this;
            components.Add(component);
            // The behaviour is only registered here, so its Awake runs in the next Host.Frame,
            // unlike Unity, which calls Awake on a new component of an active object within
            // AddComponent.
            if (component is MonoBehaviour behaviour)
            {
                Host.Register(behaviour);
            }
            // The first camera added becomes main here, unlike Unity, where Camera.main is the
            // first enabled camera tagged MainCamera.
            if (component is Camera camera && Camera.main == null)
            {
                Camera.main = camera;
            }
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            Host.StartCoroutine(routine);
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main { get; internal set; }

        public float aspect { get { return (float)Screen.width / Screen.height; } }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspectorAttribute : Attribute
    {
    }
}
