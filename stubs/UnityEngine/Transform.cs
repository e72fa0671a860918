// Stand-in for UnityEngine.Transform (engine stand-in; no Unity here): hierarchy, local and world
// position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public partial class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentRef;

        public Vector3 localPosition { get; set; } = Vector3.zero;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get => parentRef;
            set => SetParent(value, true);
        }

        public Transform root => parentRef == null ? this : parentRef.root;
        /// <summary>
        /// Enumeration walks a copy of the children, so reparenting or destroying children inside a
        /// foreach still visits each one, whereas Unity's loop can skip children moved out during
        /// it.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public Vector3 position
        {
            get => parentRef == null ? localPosition : parentRef.TransformPoint(localPosition);
            set => localPosition = parentRef == null ? value : parentRef.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentRef == null ? localRotation : parentRef.rotation * localRotation;
            set => localRotation = parentRef == null ? value : Quaternion.Inverse(parentRef.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        public Vector3 lossyScale => parentRef == null ? localScale : Vector3.Scale(parentRef.lossyScale, localScale);

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        public Vector3 up
        {
            get => rotation * Vector3.up;
            set => rotation = Quaternion.FromToRotation(Vector3.up, value);
        }

        public Vector3 right
        {
            get => rotation * Vector3.right;
            set => rotation = Quaternion.FromToRotation(Vector3.right, value);
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 inParent = localRotation * Vector3.Scale(localScale, point) + localPosition;
            return parentRef == null ? inParent : parentRef.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = parentRef == null ? point : parentRef.InverseTransformPoint(point);
            Vector3 unrotated = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return new Vector3(SafeDivide(unrotated.x, localScale.x), SafeDivide(unrotated.y, localScale.y), SafeDivide(unrotated.z, localScale.z));
        }

        private static float SafeDivide(float a, float b) => b == 0f ? 0f : a / b;

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public void Translate(Vector3 translation) => Translate(translation, Space.Self);

        public void Translate(Vector3 translation, Space relativeTo)
            => position += relativeTo == Space.World ? translation : TransformDirection(translation);

        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);

        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z), Space.Self);

        public void Rotate(float x, float y, float z, Space relativeTo) => Rotate(new Vector3(x, y, z), relativeTo);

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion delta = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = localRotation * delta;
            else rotation = delta * rotation;
        }

        public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            Quaternion delta = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self) localRotation = localRotation * delta;
            else rotation = delta * rotation;
        }

        public void LookAt(Transform target) => LookAt(target.position);

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(direction);
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentRef) return;
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            gameObject.ChangeHierarchy(() =>
            {
                parentRef?.children.Remove(this);
                parentRef = newParent;
                parentRef?.children.Add(this);
                if (newParent != null)
                {
                    gameObject.isPrefab = newParent.gameObject.isPrefab;
                    gameObject.MoveToScene(newParent.root.gameObject.sceneData);
                }
            });
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                Vector3 parentScale = parentRef == null ? Vector3.one : parentRef.lossyScale;
                localScale = new Vector3(SafeDivide(worldScale.x, parentScale.x), SafeDivide(worldScale.y, parentScale.y), SafeDivide(worldScale.z, parentScale.z));
            }
        }

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current.children.Find(c => c.name == part);
                if (current == null) return null;
            }
            return current;
        }

        /// <summary>AddComponent&lt;RectTransform&gt; replaces the plain Transform, as Unity does.</summary>
        internal RectTransform ReplaceWithRectTransform()
        {
            var rect = new RectTransform
            {
                gameObjectRef = gameObject,
                localPosition = localPosition,
                localRotation = localRotation,
                localScale = localScale,
            };
            rect.parentRef = parentRef;
            if (parentRef != null) parentRef.children[parentRef.children.IndexOf(this)] = rect;
            foreach (Transform child in children)
            {
                child.parentRef = rect;
                rect.children.Add(child);
            }
            gameObject.components[0] = rect;
            return rect;
        }

        internal override void OnDestroyedByEngine()
        {
            parentRef?.children.Remove(this);
            base.OnDestroyedByEngine();
        }
    }
}

namespace UnityEngine
{
    /// <summary>A UI transform; its layout members live with the UI stand-in.</summary>
    public partial class RectTransform : Transform
    {
    }
}
