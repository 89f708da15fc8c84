// Plain stand-in for the Unity engine: Transform (parent chain, local and world values, siblings),
// RectTransform (anchoredPosition kept equal to the local x,y) and RectTransformUtility
// (one screen pixel is one world unit).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal List<Transform> m_children = new List<Transform>();
		private Vector3 m_localPosition;
		private Quaternion m_localRotation = Quaternion.identity;
		private Vector3 m_localScale = Vector3.one;

		internal Transform() { }

		#region Values
		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
		public Vector3 localEulerAngles { get { return m_localRotation.eulerAngles; } set { m_localRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 lossyScale { get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = m_localRotation * Vector3.Scale(m_localScale, p) + m_localPosition;
			return m_parent == null ? v : m_parent.TransformPoint(v);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(m_localRotation) * ((m_parent == null ? p : m_parent.InverseTransformPoint(p)) - m_localPosition);
			return new Vector3(Div(v.x, m_localScale.x), Div(v.y, m_localScale.y), Div(v.z, m_localScale.z));
		}

		public void Translate(Vector3 translation) { position += rotation * translation; }

		private static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		internal virtual void CopyFrom(Transform other)
		{
			m_localPosition = other.m_localPosition;
			m_localRotation = other.m_localRotation;
			m_localScale = other.m_localScale;
		}

		/// <summary>Takes the place of another Transform of the same object (AddComponent of a RectTransform).</summary>
		internal void Replace(Transform old)
		{
			CopyFrom(old);
			m_parent = old.m_parent;
			if (m_parent != null)
			{
				m_parent.m_children[m_parent.m_children.IndexOf(old)] = this;
			}
			m_children = old.m_children;
			foreach (Transform child in m_children)
			{
				child.m_parent = this;
			}
			old.m_destroyed = true;
		}
		#endregion

		#region Hierarchy
		public Transform parent { get { return m_parent; } set { SetParent(value, true); } }

		public int childCount { get { return m_children.Count; } }
		public Transform GetChild(int index) { return m_children[index]; }
		public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }

		public void SetParent(Transform parent) { SetParent(parent, true); }

		/// <summary>Moves under parent (last sibling); with worldPositionStays the world values are kept.</summary>
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == m_parent)
			{
				return;
			}
			for (Transform t = parent; t != null; t = t.m_parent)
			{
				if (t == this)
				{
					Debug.LogError("Can't parent '" + name + "' under itself.");
					return;
				}
			}
			bool was = gameObject.activeInHierarchy;
			Vector3 worldPosition = position, worldScale = lossyScale;
			Quaternion worldRotation = rotation;
			m_parent?.m_children.Remove(this);
			m_parent = parent;
			parent?.m_children.Add(this);
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
				m_localScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
			}
			Life.Changed(gameObject, was);
		}

		/// <summary>A direct child by name, or a path "a/b" of names (inactive children too).</summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				t = t.m_children.Find(c => c.name == part);
				if (t == null)
				{
					return null;
				}
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }

		/// <summary>
		/// All root objects report 0 here, and SetSiblingIndex leaves them alone, while Unity keeps
		/// an order among the root objects of a scene.
		/// </summary>
		public int GetSiblingIndex() { return m_parent == null ? 0 : m_parent.m_children.IndexOf(this); }

		public void SetSiblingIndex(int index)
		{
			if (m_parent == null)
			{
				return;
			}
			List<Transform> siblings = m_parent.m_children;
			siblings.Remove(this);
			siblings.Insert(Math.Max(0, Math.Min(index, siblings.Count)), this);
		}

		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
		#endregion
	}

	public sealed class RectTransform : Transform
	{
		private Vector2 m_sizeDelta = new Vector2(100f, 100f);
		private Vector2 m_pivot = new Vector2(0.5f, 0.5f);
		private Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
		private Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);

		internal RectTransform() { }

		public Vector2 anchoredPosition
		{
			// This equals the local x,y whatever the anchors and pivot. In Unity it is measured
			// from the anchor reference point, so the two differ unless that point is the parent's
			// pivot.
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
		public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
		public Vector2 sizeDelta { get { return m_sizeDelta; } set { m_sizeDelta = value; } }
		public Vector2 pivot { get { return m_pivot; } set { m_pivot = value; } }
		public Vector2 anchorMin { get { return m_anchorMin; } set { m_anchorMin = value; } }
		public Vector2 anchorMax { get { return m_anchorMax; } set { m_anchorMax = value; } }

		/// <summary>Local rectangle: sizeDelta plus the stretched part of the parent's rect, placed by the pivot.</summary>
		public Rect rect
		{
			get
			{
				Vector2 size = m_sizeDelta;
				if (m_parent is RectTransform p && (m_anchorMin.x != m_anchorMax.x || m_anchorMin.y != m_anchorMax.y))
				{
					Rect pr = p.rect;
					size += new Vector2(pr.width * (m_anchorMax.x - m_anchorMin.x), pr.height * (m_anchorMax.y - m_anchorMin.y));
				}
				return new Rect(-m_pivot.x * size.x, -m_pivot.y * size.y, size.x, size.y);
			}
		}

		internal override void CopyFrom(Transform other)
		{
			base.CopyFrom(other);
			if (other is RectTransform rt)
			{
				m_sizeDelta = rt.m_sizeDelta;
				m_pivot = rt.m_pivot;
				m_anchorMin = rt.m_anchorMin;
				m_anchorMax = rt.m_anchorMax;
			}
		}
	}

	/// <summary>Screen points are world points here (one pixel is one unit); the camera is ignored.</summary>
	public static class RectTransformUtility
	{
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = rect.InverseTransformPoint(screenPoint);
			return true;
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			return rect.rect.Contains((Vector2)rect.InverseTransformPoint(screenPoint));
		}
	}
}
