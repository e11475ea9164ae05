// Stand-in for UnityEngine's Transform and RectTransform: parent/children and real translation-rotation-scale maths.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        internal Transform()
        {
        }

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { m_LocalRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get
            {
                return m_Parent == null ? m_LocalPosition : m_Parent.PointToWorld(m_LocalPosition);
            }
            set
            {
                m_LocalPosition = m_Parent == null ? value : m_Parent.PointToLocal(value);
            }
        }

        public Quaternion rotation
        {
            get
            {
                return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            }
            set
            {
                m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
            }
        }


        internal Vector3 LossyScale()
        {
            // Multiplies the scales axis by axis and ignores rotations between parent and child.
            // Unity reads lossyScale from the world matrix, so the two differ when a rotated child
            // sits under a non-uniform scale.
            return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.LossyScale(), m_LocalScale);
        }

        // A point in this transform's space, in world space.
        internal Vector3 PointToWorld(Vector3 point)
        {
            Vector3 p = m_LocalRotation * Vector3.Scale(m_LocalScale, point) + m_LocalPosition;
            return m_Parent == null ? p : m_Parent.PointToWorld(p);
        }

        // A world point in this transform's space; a zero scale axis maps to 0.
        internal Vector3 PointToLocal(Vector3 world)
        {
            Vector3 p = m_Parent == null ? world : m_Parent.PointToLocal(world);
            p = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
            return new Vector3(
                m_LocalScale.x != 0f ? p.x / m_LocalScale.x : 0f,
                m_LocalScale.y != 0f ? p.y / m_LocalScale.y : 0f,
                m_LocalScale.z != 0f ? p.z / m_LocalScale.z : 0f);
        }

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        // worldPositionStays keeps the world position, rotation and (roughly) scale; otherwise the
        // local values are kept. The object becomes the last child.
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == m_Parent)
            {
                return;
            }
            for (Transform t = parent; t != null; t = t.m_Parent)
            {
                if (t == this)
                {
                    Debug.LogError("Cannot make '" + name + "' a child of itself or of its own child.");
                    return;
                }
            }
            GameObject go = m_GameObject;
            bool wasActive = go.activeInHierarchy;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = LossyScale();
            if (m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
            }
            m_Parent = parent;
            if (parent != null)
            {
                parent.m_Children.Add(this);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 ps = parent == null ? Vector3.one : parent.LossyScale();
                m_LocalScale = new Vector3(
                    ps.x != 0f ? worldScale.x / ps.x : m_LocalScale.x,
                    ps.y != 0f ? worldScale.y / ps.y : m_LocalScale.y,
                    ps.z != 0f ? worldScale.z / ps.z : m_LocalScale.z);
            }
            if (parent != null && parent.m_GameObject.m_IsAsset && !go.m_IsAsset)
            {
                CoreScene.MakeAsset(go);
            }
            if (wasActive != go.activeInHierarchy)
            {
                CoreScene.ActiveChanged(go, !wasActive);
            }
        }

        // Moves along the object's own axes (Space.Self).
        public void Translate(Vector3 translation)
        {
            position = position + rotation * translation;
        }

        // Turns the forward axis toward the point, keeping world up as up.
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude > 0f)
            {
                rotation = Quaternion.LookRotation(direction, Vector3.up);
            }
        }


        public int childCount
        {
            get { return m_Children.Count; }
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count)
            {
                // This stub throws ArgumentOutOfRangeException. Unity throws a UnityException with
                // the same message.
                throw new ArgumentOutOfRangeException("index", "Transform child out of bounds");
            }
            return m_Children[index];
        }

        // Finds a child, active or not, by name or by a path "a/b" below this transform.
        public Transform Find(string name)
        {
            return FindPath(this, name.Split('/'), 0, false);
        }

        public Transform FindChild(string name)
        {
            return Find(name);
        }

        internal static Transform FindPath(Transform from, string[] parts, int index, bool activeOnly)
        {
            if (index == parts.Length)
            {
                return from;
            }
            foreach (Transform child in from.m_Children)
            {
                if (child.name == parts[index] && (!activeOnly || child.m_GameObject.m_ActiveSelf))
                {
                    Transform found = FindPath(child, parts, index + 1, activeOnly);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        internal virtual void CopyFrom(Transform source)
        {
            m_LocalPosition = source.m_LocalPosition;
            m_LocalRotation = source.m_LocalRotation;
            m_LocalScale = source.m_LocalScale;
        }
    }

    // anchoredPosition3D is the local position; anchoredPosition is its x and y.
    public sealed class RectTransform : Transform
    {
        Vector2 m_SizeDelta = new Vector2(100f, 100f);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform()
        {
        }

        public Vector3 anchoredPosition3D
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Vector2 anchoredPosition
        {
            // Anchors, pivot and sizeDelta play no part here. In Unity, anchoredPosition is
            // measured from the anchor reference point, so it matches localPosition's x and y only
            // in particular layouts.
            get { return new Vector2(m_LocalPosition.x, m_LocalPosition.y); }
            set { m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z); }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { m_Pivot = value; }
        }

        internal override void CopyFrom(Transform source)
        {
            base.CopyFrom(source);
            RectTransform rect = source as RectTransform;
            if (rect != null)
            {
                m_SizeDelta = rect.m_SizeDelta;
                m_Pivot = rect.m_Pivot;
            }
        }
    }
}
