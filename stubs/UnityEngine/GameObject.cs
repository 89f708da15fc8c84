// Plain stand-in for the Unity engine: GameObject (active state, components, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_asset;

		/// <summary>
		/// Any int is kept in this field; Unity accepts only layers 0 to 31 and logs an error for
		/// others.
		/// </summary>
		public int layer;

		/// <summary>A new object is an active root of the scene.</summary>
		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			m_components.Add(new Transform { gameObject = this });
			Life.s_objects.Add(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type type in components)
			{
				AddComponent(type);
			}
		}

		public Transform transform { get { return (Transform)m_components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				Transform parent = transform.m_parent;
				return m_activeSelf && !m_destroyed && (parent != null ? parent.gameObject.activeInHierarchy : !m_asset);
			}
		}
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		public void SetActive(bool value)
		{
			if (value == m_activeSelf || m_destroyed)
			{
				return;
			}
			bool was = activeInHierarchy;
			m_activeSelf = value;
			Life.Changed(this, was);
		}

		#region Components
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		/// <summary>Adds the [RequireComponent] types first; a RectTransform replaces the Transform.</summary>
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				// Only the first type named by each attribute is added here; Unity's
				// RequireComponent can name up to three types and adds each one that is missing.
				if (GetComponent(required.m_Type0) == null)
				{
					AddComponent(required.m_Type0);
				}
			}
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (!type.IsInstanceOfType(transform))
				{
					Transform t = (Transform)Activator.CreateInstance(type, true);
					t.gameObject = this;
					t.Replace(transform);
					m_components[0] = t;
				}
				return transform;
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			m_components.Add(c);
			if (c is Behaviour b)
			{
				Life.s_behaviours.Add(b);
				if (activeInHierarchy)
				{
					Life.Wake(b);
				}
			}
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_components)
			{
				if (c is T t && !c.m_destroyed)
				{
					return t;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
			{
				if (type.IsInstanceOfType(c) && !c.m_destroyed)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			Collect(found, true, false);
			return found.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] found = GetComponentsInChildren<T>(includeInactive);
			return found.Length > 0 ? found[0] : default(T);
		}

		/// <summary>Depth first, this object first; inactive objects only with includeInactive.</summary>
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			Collect(found, includeInactive, true);
			return found.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.m_parent)
			{
				if (t.gameObject.activeInHierarchy)
				{
					T c = t.gameObject.GetComponent<T>();
					if (c != null)
					{
						return c;
					}
				}
			}
			return default(T);
		}

		private void Collect<T>(List<T> found, bool includeInactive, bool children)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				return;
			}
			foreach (Component c in m_components)
			{
				if (c is T t && !c.m_destroyed)
				{
					found.Add(t);
				}
			}
			if (children)
			{
				foreach (Transform child in transform.m_children)
				{
					child.gameObject.Collect(found, includeInactive, true);
				}
			}
		}
		#endregion

		/// <summary>The first active object with that name, or the path "a/b" below such an object.</summary>
		public static GameObject Find(string name)
		{
			string[] parts = name.Trim('/').Split(new[] { '/' }, 2);
			foreach (GameObject go in Life.s_objects)
			{
				if (go.name == parts[0] && go.activeInHierarchy)
				{
					if (parts.Length == 1)
					{
						return go;
					}
					Transform found = go.transform.Find(parts[1]);
					if (found != null && found.gameObject.activeInHierarchy)
					{
						return found.gameObject;
					}
				}
			}
			return null;
		}

		/// <summary>Disables and destroys the whole hierarchy and leaves the parent.</summary>
		internal override void DestroyNow()
		{
			if (activeInHierarchy)
			{
				m_activeSelf = false;
				Life.Changed(this, true);
			}
			DestroyTree();
			transform.m_parent?.m_children.Remove(transform);
			transform.m_parent = null;
		}

		private void DestroyTree()
		{
			foreach (Transform child in transform.m_children.ToArray())
			{
				child.gameObject.DestroyTree();
			}
			foreach (Component c in m_components.ToArray())
			{
				if (c is Transform)
				{
					c.m_destroyed = true;
				}
				else
				{
					c.DestroyNow();
				}
			}
			m_destroyed = true;
			Life.s_objects.Remove(this);
		}
	}
}
