// Stand-in for the Unity engine's GameObject, Component, Behaviour and MonoBehaviour. Not Unity:
// a plain replacement whose lifecycle is driven by EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool lastActive;
        internal bool isAsset;
        internal bool dontDestroyOnLoad;
        internal Scene rootScene;
        readonly Transform transformValue;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // Every new object here gets a RectTransform, whereas Unity gives a plain Transform
            // unless a UI component needs a RectTransform.
            transformValue = new RectTransform();
            transformValue.Attach(this);
            EngineHost.Register(this);
            foreach (Type t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform { get { return transformValue; } }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; } = "Untagged";
        public Scene scene { get { return transformValue.root.gameObject.rootScene; } }

        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transformValue; t != null; t = t.parent)
                    if (!t.gameObject.activeSelfValue) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            activeSelfValue = value;
            EngineHost.RefreshActive(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            EngineHost.OnComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(transformValue, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            list.AddRange(t.gameObject.components.OfType<T>());
            foreach (Transform child in t.children.ToArray()) Collect(child, includeInactive, list);
        }

        public T GetComponentInParent<T>()
        {
            // This walk checks inactive objects too, whereas Unity's GetComponentInParent without
            // includeInactive returns only components on active GameObjects.
            for (Transform t = transformValue; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            // The name must match as a whole; unlike Unity, a name containing '/' is not treated
            // as a path through the hierarchy.
            return EngineHost.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        GameObject owner;

        internal void Attach(GameObject go)
        {
            owner = go;
            go.components.Add(this);
        }

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        internal bool awoken, enabledCalled, started;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                EngineHost.RefreshEnabled(this);
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineHost.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            EngineHost.StopCoroutines(this, routine);
        }

    }
}
