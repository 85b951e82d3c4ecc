// Stand-in for the Unity engine's Transform and RectTransform: ordered children and position math
// without rotation. Not Unity: a plain replacement that lets the game's own code run.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentValue;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get; set; }
        public Quaternion localRotation
        {
            get { return Quaternion.Euler(localEulerAngles); }
            set { localEulerAngles = value.eulerAngles; }
        }

        public Transform parent
        {
            get { return parentValue; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentValue != null) t = t.parentValue;
                return t;
            }
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public bool IsChildOf(Transform other)
        {
            for (Transform t = this; t != null; t = t.parentValue)
                if (t == other) return true;
            return false;
        }

        public Vector3 lossyScale
        {
            get { return parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get { return parentValue == null ? localPosition : parentValue.TransformPoint(localPosition); }
            set { localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
        }

        public Vector3 TransformPoint(Vector3 p) { return position + Vector3.Scale(lossyScale, p); }

        public Vector3 InverseTransformPoint(Vector3 p) { return Divide(p - position, lossyScale); }

        public Vector3 InverseTransformVector(Vector3 v) { return Divide(v, lossyScale); }

        static Vector3 Divide(Vector3 v, Vector3 s)
        {
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentValue) return;
            Vector3 world = position, scale = lossyScale;
            Scene scene = root.gameObject.rootScene;
            if (parentValue != null) parentValue.children.Remove(this);
            parentValue = newParent;
            if (newParent != null) newParent.children.Add(this);
            else gameObject.rootScene = scene;
            if (worldPositionStays)
            {
                position = world;
                localScale = newParent == null ? scale : Divide(scale, newParent.lossyScale);
            }
            EngineHost.RefreshActive(gameObject);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        /// <summary>
        /// A transform without a parent is left where it is here; in Unity a root transform is
        /// reordered among the root objects of its scene.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            if (parentValue == null) return;
            parentValue.children.Remove(this);
            parentValue.children.Insert(Mathf.Clamp(index, 0, parentValue.children.Count), this);
        }

        // Enumerates a copy, so children may be moved while iterating.
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        /// <summary>
        /// The rect is centred and sized by sizeDelta alone; Unity's rect also depends on the pivot
        /// and anchors, and matches this only for a centred pivot with both anchors at one point.
        /// </summary>
        public Rect rect { get { return new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y); } }
    }
}
