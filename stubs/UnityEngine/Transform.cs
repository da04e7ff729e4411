// Stands in for Transform, RectTransform and RectTransformUtility: parent/child tree, positions, rotations, UI rects.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentRef;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent => parentRef;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        Vector3 lossyScale => parentRef == null ? localScale : Vector3.Scale(parentRef.lossyScale, localScale);
        public Vector3 position
        {
            get => parentRef == null ? localPosition : parentRef.position + parentRef.rotation * Vector3.Scale(parentRef.lossyScale, localPosition);
            set
            {
                if (parentRef == null) { localPosition = value; return; }
                Vector3 s = parentRef.lossyScale, v = parentRef.rotation.Inverse * (value - parentRef.position);
                localPosition = new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
            }
        }
        public Quaternion rotation
        {
            get => parentRef == null ? localRotation : parentRef.rotation * localRotation;
            set => localRotation = parentRef == null ? value : parentRef.rotation.Inverse * value;
        }
        public Vector3 eulerAngles { get => rotation.Euler(); set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.Euler(); set => localRotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public void LookAt(Transform target) => LookAt(target.position);
        public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);

        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = t.children.Find(c => c.go.m_Name == part);
                // Unlike Unity, where Find returns null for a missing child, a parent flagged as
                // placeholder gets a child made on demand by Player.Placeholder, so the search
                // goes on through it.
                if (next == null && t.go.placeholder) next = Player.Placeholder(part, t).transform;
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        public Transform FindChild(string name) => Find(name);

        public void SetParent(Transform parent) => SetParent(parent, true);
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 p = position, s = lossyScale;
            Quaternion r = rotation;
            Attach(parent);
            if (worldPositionStays)
            {
                position = p;
                rotation = r;
                Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
                localScale = new Vector3(ps.x == 0 ? s.x : s.x / ps.x, ps.y == 0 ? s.y : s.y / ps.y, ps.z == 0 ? s.z : s.z / ps.z);
            }
            Player.Refresh(go);
        }
        internal void Attach(Transform parent)
        {
            parentRef?.children.Remove(this);
            parentRef = parent;
            parent?.children.Add(this);
        }
        public void SetSiblingIndex(int index)
        {
            if (parentRef == null) return;
            parentRef.children.Remove(this);
            parentRef.children.Insert(Math.Max(0, Math.Min(index, parentRef.children.Count)), this);
        }
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition
        {
            // This maps straight onto localPosition, ignoring anchors and pivot; in Unity the
            // anchored position is measured from the anchor reference point.
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        /// <summary>
        /// This takes sizeDelta as the full size, which in Unity holds only when all anchors
        /// coincide; anchors are not modelled here.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal) sizeDelta.x = size; else sizeDelta.y = size;
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // This subtracts the rect's world position and always returns true, ignoring the
            // camera and the rect's rotation and scale; Unity projects the point through the
            // camera onto the rect's plane.
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }
}
