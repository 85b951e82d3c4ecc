// Stand-in for the Unity engine's object model (UnityEngine.Object, ScriptableObject and the
// inspector attributes). Not Unity: a plain replacement that lets the game's own code run.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int nextId;
        internal readonly int id = ++nextId;
        internal bool destroyed;
        string objectName = string.Empty;

        public virtual string name { get { return objectName; } set { objectName = value; } }
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return id; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other)
        {
            if (other is Object o) return this == o;
            return other == null && destroyed;
        }

        public override int GetHashCode() { return id; }

        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)EngineHost.Clone(original, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)EngineHost.Clone(original, parent, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)EngineHost.Clone(original, parent, worldPositionStays);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // The rotation argument is ignored here; Unity applies it to the clone.
            T clone = (T)EngineHost.Clone(original, null, false);
            EngineHost.TransformOf(clone).position = position;
            return clone;
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj)) return;
            EngineHost.ScheduleDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            Transform t = EngineHost.TransformOf(target);
            // The root of the target's hierarchy is marked, whereas Unity keeps only root
            // GameObjects or their components this way and gives a warning for a child instead.
            if (t != null) t.root.gameObject.dontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return EngineHost.FindAll(typeof(T)).OfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return EngineHost.FindAll(typeof(T)).OfType<T>().ToArray();
        }

        public static Object FindObjectOfType(Type type)
        {
            return EngineHost.FindAll(type).FirstOrDefault();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return EngineHost.FindAll(type).ToArray();
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            // Unity leaves the name of a new ScriptableObject empty; this stub names it after its
            // type.
            so.name = type.Name;
            return so;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
}
