// Stand-in for Unity's UnityEngine.GameObject, Component, Behaviour and MonoBehaviour: the object
// tree, components, active state, lookups (Find, FindGameObjectWithTag) and, for the host,
// GameObject.CreatePrefab (a template kept out of the scene).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool active = true, isPrefab, keepOnLoad;

        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        GameObject(string name, bool prefab)
        {
            this.name = name;
            isPrefab = prefab;
            var t = new RectTransform();
            t.go = this;
            components.Add(t);
            if (prefab) Runtime.prefabs.Add(this); else Runtime.roots.Add(this);
        }

        /// <summary>Host API (not Unity's): a template root outside the scene. Find and the
        /// lifecycle skip it and everything under it; Instantiate of it (or of anything inside it)
        /// makes a live scene object.</summary>
        public static GameObject CreatePrefab(string name) { return new GameObject(name, true); }

        public Transform transform { get { return (Transform)components[0]; } }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                for (Transform t = transform; ; t = t.parentT)
                {
                    if (!t.go.active) return false;
                    if (t.parentT is null) return !t.go.isPrefab;
                }
            }
        }

        internal GameObject Root
        {
            get
            {
                Transform t = transform;
                while (!(t.parentT is null)) t = t.parentT;
                return t.go;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Runtime.ActivityChanged(this);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour mb) Runtime.behaviours.Add(mb);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour mb && activeInHierarchy) Runtime.Awake(mb);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t) return t;
            return default(T);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            foreach (GameObject go in Runtime.Subtree(this))
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                T t = go.GetComponent<T>();
                if (t != null) return t;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            foreach (GameObject go in Runtime.Subtree(this))
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                foreach (Component c in go.components) if (c is T t) found.Add(t);
            }
            return found.ToArray();
        }

        /// <summary>The first active scene object with this name.</summary>
        public static GameObject Find(string name)
        {
            // A name containing '/' is compared with the whole object name in this stub, unlike
            // Unity, which reads it as a path through the hierarchy.
            foreach (GameObject go in Runtime.SceneObjects()) if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined just gives null in this stub, unlike Unity, which throws
            // for an undefined tag.
            foreach (GameObject go in Runtime.SceneObjects()) if (go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    /// <summary>Awake, Start, Update, LateUpdate and OnDestroy are found by name (any access) and
    /// called by the frame loop in Runtime.cs.</summary>
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Runtime.StartCoroutine(this, routine); }

        public void StopAllCoroutines() { Runtime.StopCoroutines(c => ReferenceEquals(c.owner, this)); }

        public void Invoke(string methodName, float time) { Runtime.Invoke(this, methodName, time); }
    }
}
