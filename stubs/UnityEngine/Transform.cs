// Stand-in for Unity, written for these scripts: the transform tree. A position is the parent's
// position plus the local one; parents' rotation and scale are ignored.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private Transform parentTransform;
        private List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        internal List<Transform> Children => new List<Transform>(children);
        public IEnumerator GetEnumerator() => Children.GetEnumerator();

        /// <summary>With worldPositionStays the object keeps its place in the world, else its local
        /// position.</summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 world = position;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays) position = world;
        }

        public void SetLocalPositionAndRotation(Vector3 localPosition, Quaternion localRotation)
        {
            this.localPosition = localPosition;
            // This sets the world rotation; here parents' rotation is not applied, so it is the
            // same as the local one, while Unity sets localRotation.
            rotation = localRotation;
        }

        internal void CopyPlaceFrom(Transform old)
        {
            localPosition = old.localPosition;
            rotation = old.rotation;
            localScale = old.localScale;
            children = old.children;
            foreach (Transform child in children) child.parentTransform = this;
            parentTransform = old.parentTransform;
            if (parentTransform != null) parentTransform.children[parentTransform.children.IndexOf(old)] = this;
        }

        internal void DetachCopy()
        {
            parentTransform = null;
            children = new List<Transform>();
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
    }
}
