// Stand-in for UnityEngine.Transform and RectTransform: hierarchy, local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [System.NonSerialized] private Transform parentTR;
        [System.NonSerialized] private readonly List<Transform> children = new List<Transform>();

        public Vector3    localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3    localScale    = Vector3.one;

        public Transform parent
        {
            get => parentTR;
            set => SetParent(value);
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 worldPos = position, worldScale = lossyScale;
            Quaternion worldRot = rotation;
            parentTR?.children.Remove(this);
            parentTR = newParent;
            newParent?.children.Add(this);
            if (!worldPositionStays) return;
            position = worldPos;
            rotation = worldRot;
            Vector3 parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
            localScale = new Vector3(worldScale.x / parentScale.x, worldScale.y / parentScale.y, worldScale.z / parentScale.z);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// Only a direct child with exactly this name is found, unlike Unity, whose Find also
        /// accepts a path of names separated by slashes.
        /// </summary>
        public Transform Find(string n) => children.Find(child => child.name == n);

        public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();

        public Vector3 position
        {
            get => parentTR == null ? localPosition : parentTR.TransformPoint(localPosition);
            set => localPosition = parentTR == null ? value : parentTR.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTR == null ? localRotation : parentTR.rotation * localRotation;
            set => localRotation = parentTR == null ? value : Quaternion.Inverse(parentTR.rotation) * value;
        }

        public Vector3 lossyScale => parentTR == null ? localScale : Vector3.Scale(parentTR.lossyScale, localScale);

        public Vector3 up      => rotation * Vector3.up;
        public Vector3 right   => rotation * Vector3.right;
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 inParent = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parentTR == null ? inParent : parentTR.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = parentTR == null ? p : parentTR.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
        }

        // In its own space.
        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
        public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
        public void Translate(Vector3 translation) => position = position + rotation * translation;
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        private Rect size;

        public Rect rect => size;

        public void SetSizeWithCurrentAnchors(Axis axis, float value)
        {
            if (axis == Axis.Horizontal) size.width = value;
            else                         size.height = value;
        }
    }
}
