// Stand-in for Unity's Transform and RectTransform: hierarchy, local and world position (parent's position plus local, no matrices), scale, rotation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps a parent-child hierarchy in which only positions pass down, so a parent's rotation and
	/// scale never move a child as they do in Unity. Rotation is stored as given, with no parent
	/// taken in. Rotate adds Euler angles, where Unity composes the rotation in local space. Parent
	/// can only be set here, while Unity's can also be read.
	/// </summary>
	public class Transform : Component
	{
		[NonSerialized] internal Transform m_parent;
		[NonSerialized] internal List<Transform> m_children = new List<Transform>();
		Vector3 m_localPosition;
		Vector3 m_localScale = Vector3.one;
		Quaternion m_rotation = Quaternion.identity;

		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
		public Quaternion rotation { get { return m_rotation; } set { m_rotation = value; } }

		public Vector3 position
		{
			get { return (object)m_parent == null ? m_localPosition : m_parent.position + m_localPosition; }
			set { m_localPosition = (object)m_parent == null ? value : value - m_parent.position; }
		}

		// The product of the local scales up the parents.
		internal Vector3 lossyScale
		{
			get
			{
				Vector3 s = (object)m_parent == null ? Vector3.one : m_parent.lossyScale;
				return new Vector3(s.x * m_localScale.x, s.y * m_localScale.y, s.z * m_localScale.z);
			}
		}

		public Transform parent { set { SetParent(value); } }
		public int childCount { get { return m_children.Count; } }
		public Transform GetChild(int index) { return m_children[index]; }

		// Keeps the world position, like Unity's default.
		public void SetParent(Transform newParent) { SetParent(newParent, true); }

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if ((object)newParent != null && newParent.m_destroyed) newParent = null;
			if (ReferenceEquals(newParent, m_parent)) return;
			for (Transform p = newParent; (object)p != null; p = p.m_parent)
				if (ReferenceEquals(p, this)) throw new InvalidOperationException("A transform cannot become its own descendant.");
			bool wasActive = gameObject.activeInHierarchy;
			Vector3 world = position;
			if ((object)m_parent != null) m_parent.m_children.Remove(this);
			m_parent = newParent;
			if ((object)newParent != null) newParent.m_children.Add(this);
			if (worldPositionStays) position = world;
			gameObject.HierarchyChanged(wasActive);
		}

		public void Rotate(Vector3 eulers) { Rotate(eulers.x, eulers.y, eulers.z); }
		public void Rotate(float x, float y, float z) { m_rotation.eulerAngles = m_rotation.eulerAngles + new Vector3(x, y, z); }

		// Swaps this transform for another (a RectTransform) in place: same values, parent slot and children.
		internal void ReplaceWith(Transform t)
		{
			t.m_gameObject = m_gameObject;
			t.m_localPosition = m_localPosition; t.m_localScale = m_localScale; t.m_rotation = m_rotation;
			t.m_parent = m_parent;
			if ((object)m_parent != null) m_parent.m_children[m_parent.m_children.IndexOf(this)] = t;
			t.m_children = m_children;
			foreach (Transform c in m_children) c.m_parent = t;
			m_gameObject.m_components[0] = t;
			m_destroyed = true;
		}
	}

	// A UI element's transform; its rect's size is sizeDelta.
	public sealed class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; }
		public Rect rect { get { return new Rect(0, 0, sizeDelta.x, sizeDelta.y); } }
	}
}
