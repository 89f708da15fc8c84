// Plain stand-in for the Unity engine: UnityEngine.Object (equality with destroyed objects, Destroy,
// Instantiate as a deep copy of a hierarchy, FindObjectOfType) and the attributes the scripts use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_destroyed;
		private string m_name = "";

		public Object() { }

		public string name { get { return ObjName; } set { ObjName = value; } }
		internal virtual string ObjName { get { return m_name; } set { m_name = value ?? ""; } }

		internal static bool Dead(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool deadA = Dead(a), deadB = Dead(b);
			return deadA || deadB ? deadA && deadB : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !Dead(o); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && m_destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return Dead(this) ? "null" : name + " (" + GetType().FullName + ")"; }

		#region Destroy
		/// <summary>Destroys at the end of the frame (or after t seconds of game time).</summary>
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (!Dead(obj))
			{
				Life.s_destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
			}
		}
		public static void DestroyImmediate(Object obj)
		{
			if (!Dead(obj))
			{
				obj.DestroyNow();
			}
		}
		internal virtual void DestroyNow() { m_destroyed = true; }
		#endregion

		#region Find
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in FindObjectsOfType(type))
			{
				return o;
			}
			return null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Life.s_objects.ToArray())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					found.Add(go);
				}
				foreach (Component c in go.m_components)
				{
					if (type.IsInstanceOfType(c) && !c.m_destroyed)
					{
						found.Add(c);
					}
				}
			}
			return found.ToArray();
		}
		#endregion

		#region Instantiate
		public static Object Instantiate(Object original) { return Clone(original, null, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, true, position, rotation); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, true, position, rotation); }

		private static readonly MethodInfo s_memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		/// <summary>
		/// Copies the whole hierarchy of a GameObject (or of a component's GameObject): new objects and
		/// components, serialized fields copied, references inside the hierarchy pointed at the copies.
		/// </summary>
		private static Object Clone(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
		{
			if (Dead(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				// An Object outside any GameObject gets a shallow field copy here, so the lists
				// and class instances it holds stay shared with the original. Unity copies such an
				// Object through serialization instead.
				Object copy = (Object)s_memberwise.Invoke(original, null);
				copy.m_destroyed = false;
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component> components = new List<Component>();
			GameObject root = CopyTree(source, map, components);
			root.name = source.name + "(Clone)";
			foreach (Component c in components)
			{
				CopyFields(c, (Component)map[c], map);
			}
			if (parent != null)
			{
				root.transform.SetParent(parent, false);
			}
			if (place)
			{
				root.transform.position = position;
				root.transform.rotation = rotation;
			}
			if (root.activeInHierarchy)
			{
				Life.Activate(root);
			}
			return (Object)map[original];
		}

		private static GameObject CopyTree(GameObject source, Dictionary<object, object> map, List<Component> components)
		{
			GameObject copy = new GameObject(source.name);
			copy.m_activeSelf = source.m_activeSelf;
			copy.layer = source.layer;
			map[source] = copy;
			Transform t = (Transform)Activator.CreateInstance(source.transform.GetType(), true);
			t.CopyFrom(source.transform);
			t.gameObject = copy;
			copy.m_components[0] = t;
			map[source.transform] = t;
			foreach (Component c in source.m_components)
			{
				if (c is Transform || c.m_destroyed)
				{
					continue;
				}
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.gameObject = copy;
				if (cc is Behaviour b)
				{
					b.m_enabled = ((Behaviour)c).m_enabled;
					Life.s_behaviours.Add(b);
				}
				copy.m_components.Add(cc);
				map[c] = cc;
				components.Add(c);
			}
			foreach (Transform child in source.transform.m_children)
			{
				GameObject childCopy = CopyTree(child.gameObject, map, components);
				childCopy.transform.m_parent = t;
				t.m_children.Add(childCopy.transform);
			}
			return copy;
		}

		/// <summary>Engine components copy every field; game scripts copy what the engine serializes.</summary>
		private static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			for (Type type = from.GetType(); type != typeof(Behaviour) && type != typeof(Component) && type != typeof(MonoBehaviour); type = type.BaseType)
			{
				bool engine = type.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!engine && (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !Serialized(f.FieldType)))
					{
						continue;
					}
					f.SetValue(to, CloneValue(f.GetValue(from), map));
				}
			}
		}

		private static bool Serialized(Type t)
		{
			return !(typeof(Delegate).IsAssignableFrom(t) || typeof(IDictionary).IsAssignableFrom(t) || t.IsInterface || t == typeof(object));
		}

		private static bool Plain(Type t)
		{
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType && t.Namespace == "UnityEngine";
		}

		private static object CloneValue(object v, Dictionary<object, object> map)
		{
			// A null field of a Serializable class stays null in the copy here. Unity's serializer
			// fills such a field with a new instance.
			if (v == null || Plain(v.GetType()))
			{
				return v;
			}
			if (map.TryGetValue(v, out object mapped))
			{
				return mapped;
			}
			if (v is Object)
			{
				return v;
			}
			if (v is Delegate d)
			{
				Delegate result = null;
				foreach (Delegate part in d.GetInvocationList())
				{
					object target = part.Target != null && map.TryGetValue(part.Target, out object t) ? t : null;
					result = Delegate.Combine(result, target != null ? Delegate.CreateDelegate(d.GetType(), target, part.Method) : part);
				}
				return result;
			}
			Type type = v.GetType();
			if (v is Array array)
			{
				Array copy = (Array)array.Clone();
				map[v] = copy;
				if (!Plain(type.GetElementType()))
				{
					for (int i = 0; i < copy.Length; i++)
					{
						copy.SetValue(CloneValue(array.GetValue(i), map), i);
					}
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				map[v] = list;
				foreach (object item in (IList)v)
				{
					list.Add(CloneValue(item, map));
				}
				return list;
			}
			// A class without Serializable, or one from a System namespace, is shared by reference
			// with the original here. Unity does not serialize such a field, so its clone keeps
			// the value the field initializer gives.
			if (!(type.IsValueType || type.IsDefined(typeof(SerializableAttribute), false)) || type.Namespace != null && type.Namespace.StartsWith("System"))
			{
				return v;
			}
			object clone = s_memberwise.Invoke(v, null);
			if (!type.IsValueType)
			{
				map[v] = clone;
			}
			// Every field of the copied class is carried over here, private unmarked ones
			// included. Unity copies only the fields it serializes.
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					f.SetValue(clone, CloneValue(f.GetValue(clone), map));
				}
			}
			return clone;
		}
		#endregion
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	/// <summary>AddComponent adds the named components first when the object lacks them.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;

		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
