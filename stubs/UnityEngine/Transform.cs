// Stand-in for UnityEngine.Transform and RectTransform: parent, ordered children, local and world
// position (world = parent's world + local), rotation, scale and sibling order.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps a parent link and an ordered child list in step, and derives world position and scale
    /// by walking up the parents.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        [System.NonSerialized] Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return parentValue; } set { SetParent(value); } }
        public Transform root { get { return parentValue == null ? this : parentValue.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public Vector3 position
        {
            // Only adds positions and ignores the parent's rotation and scale, unlike Unity, which
            // transforms the local position by both.
            get { return parentValue == null ? localPosition : parentValue.position + localPosition; }
            set { localPosition = parentValue == null ? value : value - parentValue.position; }
        }

        public Quaternion localRotation { get { return rotation; } set { rotation = value; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 lossyScale
        {
            get
            {
                var s = parentValue == null ? Vector3.one : parentValue.lossyScale;
                return new Vector3(s.x * localScale.x, s.y * localScale.y, s.z * localScale.z);
            }
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            var world = position;
            parentValue?.children.Remove(this);
            parentValue = p;
            p?.children.Add(this);
            if (worldPositionStays) position = world;
        }

        public void Translate(Vector3 translation) { position += rotation * translation; }

        /// <summary>
        /// Matches direct children by exact name only; Unity's Find also accepts slash-separated
        /// paths.
        /// </summary>
        public Transform Find(string n) { return children.FirstOrDefault(c => c.name == n); }

        public void DetachChildren()
        {
            foreach (var c in children.ToList()) c.SetParent(null);
        }

        public void SetAsFirstSibling() { Move(0); }
        public void SetAsLastSibling() { Move(parentValue == null ? 0 : parentValue.children.Count - 1); }
        public int GetSiblingIndex() { return parentValue == null ? 0 : parentValue.children.IndexOf(this); }

        void Move(int index)
        {
            if (parentValue == null) return;
            parentValue.children.Remove(this);
            parentValue.children.Insert(index, this);
        }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        internal void MoveTo(Transform other)
        {
            other.localPosition = localPosition;
            other.rotation = rotation;
            other.localScale = localScale;
            other.parentValue = parentValue;
            if (parentValue != null) parentValue.children[parentValue.children.IndexOf(this)] = other;
            foreach (var c in children) { c.parentValue = other; other.children.Add(c); }
            children.Clear();
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>The size the scene gives it; rect is centred on the pivot.</summary>
        public Vector2 sizeDelta;
        public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
    }
}
