// Stand-in for UnityEngine.Transform (Unity engine): the hierarchy (parent, ordered children, Find, sibling
// order) and local position/rotation/scale composed up the parents into world values.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTr;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPositionValue = Vector3.zero;
        internal Quaternion localRotationValue = Quaternion.identity;
        internal Vector3 localScaleValue = Vector3.one;

        protected Transform()
        {
        }

        // ---- local values ----

        public virtual Vector3 localPosition
        {
            get { return localPositionValue; }
            set { localPositionValue = value; }
        }

        public virtual Quaternion localRotation
        {
            get { return localRotationValue; }
            set { localRotationValue = value; }
        }

        public virtual Vector3 localScale
        {
            get { return localScaleValue; }
            set { localScaleValue = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        // ---- world values ----

        public virtual Vector3 position
        {
            get { return (object)parentTr == null ? localPosition : parentTr.TransformPoint(localPosition); }
            set { localPosition = (object)parentTr == null ? value : parentTr.InverseTransformPoint(value); }
        }

        public virtual Quaternion rotation
        {
            get { return (object)parentTr == null ? localRotation : parentTr.rotation * localRotation; }
            set { localRotation = (object)parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        /// <summary>The scales multiplied up the parents (rotation skew ignored).</summary>
        public Vector3 lossyScale
        {
            get { return (object)parentTr == null ? localScale : Vector3.Scale(parentTr.lossyScale, localScale); }
        }

        /// <summary>A point in this transform's local space to world space.</summary>
        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, point);
            return (object)parentTr == null ? p : parentTr.TransformPoint(p);
        }

        /// <summary>A world point to this transform's local space.</summary>
        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = (object)parentTr == null ? point : parentTr.InverseTransformPoint(point);
            return InverseScale(Quaternion.Inverse(localRotation) * (p - localPosition), localScale);
        }

        private static Vector3 InverseScale(Vector3 v, Vector3 scale)
        {
            return new Vector3(scale.x == 0f ? 0f : v.x / scale.x, scale.y == 0f ? 0f : v.y / scale.y, scale.z == 0f ? 0f : v.z / scale.z);
        }

        // ---- hierarchy ----

        public Transform parent
        {
            get { return parentTr; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform cur = this;
                while ((object)cur.parentTr != null)
                {
                    cur = cur.parentTr;
                }
                return cur;
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count)
            {
                throw new UnityException("Transform child out of bounds");
            }
            return children[index];
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        /// <summary>
        /// Moves this object under p (the end of its children) or to the scene root when p is null. With
        /// worldPositionStays the world position, rotation and scale are kept, else the local values. Moving
        /// under a template makes the object a template part; a change of activeInHierarchy sends
        /// OnEnable/OnDisable as SetActive does. A template part cannot be moved under a scene object (as in
        /// Unity); Instantiate it instead.
        /// </summary>
        public virtual void SetParent(Transform p, bool worldPositionStays)
        {
            if (isDestroyed || ReferenceEquals(p, parentTr))
            {
                return;
            }
            if ((object)p != null && (p.isDestroyed || p.IsChildOf(this)))
            {
                Debug.LogError("SetParent: cannot make '" + name + "' a child of itself or of its own child.");
                return;
            }
            if (go.isTemplate && (object)p != null && !p.go.isTemplate)
            {
                Debug.LogError("Setting the parent of a transform which resides in a Prefab Asset is disabled ('" + name + "'); instantiate it first.");
                return;
            }
            Vector3 worldPos = default(Vector3);
            Quaternion worldRot = default(Quaternion);
            Vector3 worldScale = default(Vector3);
            if (worldPositionStays)
            {
                worldPos = position;
                worldRot = rotation;
                worldScale = lossyScale;
            }
            AttachRaw(p, -1);
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                localScale = (object)p == null ? worldScale : InverseScale(worldScale, p.lossyScale);
            }
            EngineLoop.HierarchyChanged(go);
        }

        /// <summary>Links this transform under p at the given sibling index (-1 = last); no messages, no position change.</summary>
        internal void AttachRaw(Transform p, int index)
        {
            if ((object)parentTr != null)
            {
                parentTr.children.Remove(this);
            }
            parentTr = p;
            if ((object)p != null)
            {
                if (index < 0 || index > p.children.Count)
                {
                    p.children.Add(this);
                }
                else
                {
                    p.children.Insert(index, this);
                }
            }
        }

        public bool IsChildOf(Transform p)
        {
            for (Transform cur = this; (object)cur != null; cur = cur.parentTr)
            {
                if (ReferenceEquals(cur, p))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>A child by name, or a path of names separated by '/'; inactive children are found too.</summary>
        public Transform Find(string n)
        {
            if (n == null)
            {
                return null;
            }
            Transform cur = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform next = null;
                foreach (Transform child in cur.children)
                {
                    if (child.go.objectName == part)
                    {
                        next = child;
                        break;
                    }
                }
                if ((object)next == null)
                {
                    return null;
                }
                cur = next;
            }
            return cur;
        }

        public int GetSiblingIndex()
        {
            if ((object)parentTr != null)
            {
                return parentTr.children.IndexOf(this);
            }
            int index = 0;
            foreach (GameObject other in EngineLoop.LiveObjects())
            {
                if (ReferenceEquals(other, go))
                {
                    return index;
                }
                if ((object)other.tr.parentTr == null)
                {
                    index++;
                }
            }
            return 0;
        }

        /// <summary>Reorders this transform among its siblings (root objects keep their order).</summary>
        public void SetSiblingIndex(int index)
        {
            if ((object)parentTr == null)
            {
                return;
            }
            List<Transform> list = parentTr.children;
            list.Remove(this);
            if (index < 0)
            {
                index = 0;
            }
            if (index > list.Count)
            {
                index = list.Count;
            }
            list.Insert(index, this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        /// <summary>Enumerates the children (a snapshot, so the loop body may reparent them).</summary>
        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }
    }

    public class UnityException : Exception
    {
        public UnityException()
        {
        }

        public UnityException(string message) : base(message)
        {
        }
    }
}
