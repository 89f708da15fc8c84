using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds in code the plain objects that the engine would load from this game's scenes and prefabs.
/// </summary>
public static class Build
{
	private const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	#region Objects
	public static GameObject Node(string name, Transform parent, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<RectTransform>();
		if (parent != null)
		{
			go.transform.SetParent(parent, false);
		}
		foreach (Type type in components)
		{
			go.AddComponent(type);
		}
		return go;
	}

	public static T Add<T>(string name, Transform parent) where T : Component
	{
		return Node(name, parent, typeof(T)).GetComponent<T>();
	}

	public static Text Text(string name, Transform parent, string text = "")
	{
		Text label = Add<Text>(name, parent);
		label.text = text;
		return label;
	}

	/// <summary>
	/// A fixed label showing a string id.
	/// </summary>
	public static Text Label(string name, Transform parent, string stringId)
	{
		Text text = Text(name, parent);
		Set(text.gameObject.AddComponent<LocalizedText>(), "m_stringId", stringId);
		return text;
	}

	/// <summary>
	/// A button whose label is a fixed string id.
	/// </summary>
	public static Button MenuButton(string name, Transform parent, string stringId)
	{
		Button button = Button(name, parent);
		Label("label", button.transform, stringId);
		return button;
	}

	/// <summary>
	/// A sprite on a blank texture that carries the name.
	/// </summary>
	public static Sprite Sprite(string name, int width, int height)
	{
		Texture2D texture = new Texture2D(width, height);
		texture.name = name;
		return UnityEngine.Sprite.Create(texture, new Rect(0f, 0f, width, height), new Vector2(0.5f, 0.5f));
	}

	public static Image Image(string name, Transform parent)
	{
		return Add<Image>(name, parent);
	}

	public static Button Button(string name, Transform parent, string label = null)
	{
		Button button = Node(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
		if (label != null)
		{
			Text("label", button.transform, label);
		}
		return button;
	}

	public static InputField Input(string name, Transform parent)
	{
		return Node(name, parent, typeof(Image), typeof(InputField)).GetComponent<InputField>();
	}

	/// <summary>
	/// A panel object that stays inactive until PanelManager adds it.
	/// </summary>
	public static GameObject Panel(string name, Transform canvas)
	{
		GameObject go = Node(name, null);
		go.SetActive(false);
		go.transform.SetParent(canvas, false);
		return go;
	}

	public static T Panel<T>(string name, Transform canvas) where T : Component
	{
		return Panel(name, canvas).AddComponent<T>();
	}

	/// <summary>
	/// A prefab root registered under its Resources path before anything is added, so its scripts
	/// never wake; fill it with children and components afterwards.
	/// </summary>
	public static GameObject Prefab(string path, string name, params Type[] components)
	{
		GameObject go = Node(name, null);
		Resources.RegisterPrefab(path, go);
		foreach (Type type in components)
		{
			go.AddComponent(type);
		}
		return go;
	}
	#endregion

	#region Serialized fields
	/// <summary>
	/// Fills each empty serialized field from the descendant named after it (without "m_"); an array
	/// or list takes the direct children of that descendant, in order.
	/// </summary>
	public static void Wire(Component component)
	{
		for (Type type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
		{
			foreach (FieldInfo field in type.GetFields(FieldFlags))
			{
				if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)
				{
					continue;
				}
				object current = field.GetValue(component);
				if (current != null && !(current is UnityEngine.Object && (UnityEngine.Object)current == null))
				{
					continue;
				}
				Transform node = FindDescendant(component.transform, FieldName(field.Name));
				if (node == null)
				{
					continue;
				}
				object value = ValueFor(field.FieldType, node);
				if (value != null)
				{
					field.SetValue(component, value);
				}
			}
		}
	}

	public static void Set(object target, string fieldName, object value)
	{
		for (Type type = target.GetType(); type != null; type = type.BaseType)
		{
			FieldInfo field = type.GetField(fieldName, FieldFlags);
			if (field != null)
			{
				field.SetValue(target, value);
				return;
			}
		}
		throw new MissingFieldException(target.GetType().Name, fieldName);
	}

	private static string FieldName(string name)
	{
		return name.StartsWith("m_") ? name.Substring(2) : name;
	}

	private static Transform FindDescendant(Transform root, string name)
	{
		foreach (Transform child in root)
		{
			if (string.Equals(child.name, name, StringComparison.OrdinalIgnoreCase))
			{
				return child;
			}
		}
		foreach (Transform child in root)
		{
			Transform found = FindDescendant(child, name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	private static object ValueFor(Type type, Transform node)
	{
		if (type == typeof(GameObject))
		{
			return node.gameObject;
		}
		if (typeof(Component).IsAssignableFrom(type))
		{
			Component found = node.GetComponent(type);
			return found == null ? null : found;
		}
		Type element = type.IsArray ? type.GetElementType()
			: type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
		if (element == null || !(element == typeof(GameObject) || typeof(Component).IsAssignableFrom(element)))
		{
			return null;
		}
		IList items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
		foreach (Transform child in node)
		{
			items.Add(ValueFor(element, child));
		}
		if (!type.IsArray)
		{
			return items;
		}
		Array array = Array.CreateInstance(element, items.Count);
		items.CopyTo(array, 0);
		return array;
	}
	#endregion
}
