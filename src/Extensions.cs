/*
 * Gathers extension helpers for Unity transforms, UI sizing, random picks, shuffling, typed reads
 * from a Hashtable, and joining a list into text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class Extensions {
	/// <summary>
	/// Destroy takes effect at the end of the frame, so removing children while enumerating them is
	/// fine here.
	/// </summary>
	public static void DestroyAllChildren(this Transform transform)
	{
		foreach (Transform child in transform)
		{
			GameObject.Destroy(child.gameObject);
		}
	}
	
	public static void DestroyAllChildrenImmediate(this Transform transform)
	{
		// DestroyImmediate removes a child at once, so the loop walks indices from the back to
		// keep the rest valid.
		for (int i = transform.childCount - 1; i >= 0; i--)
		{
			GameObject.DestroyImmediate(transform.GetChild(i).gameObject);
		}
	}
	
	/// <summary>
	/// Scales down to fit a square of maxSize while keeping aspect, for example 200x400 with max
	/// 100 becomes 50x100.
	/// </summary>
	public static void SetMaxSize(this RectTransform rectTransform, float maxSize)
	{
		float width = rectTransform.sizeDelta.x;
		float height = rectTransform.sizeDelta.y;
		if (height > maxSize)
		{
			Vector2 newDelta = rectTransform.sizeDelta;
			newDelta.x = width * (maxSize / height);
			newDelta.y = maxSize;
			rectTransform.sizeDelta = newDelta;
		}
		width = rectTransform.sizeDelta.x;
		height = rectTransform.sizeDelta.y;
		if (width > maxSize)
		{
			Vector2 newDelta = rectTransform.sizeDelta;
			newDelta.x = maxSize;
			newDelta.y = height * (maxSize / width);
			rectTransform.sizeDelta = newDelta;
		}
	}

	public static T GetRandomElement<T>(this T[] array)
	{
		// The int Range excludes its upper bound, so the index stays within a non-empty array.
		int index = UnityEngine.Random.Range(0, array.Length);
		return array[index];
	}

	public static T GetRandomElement<T>(this List<T> list)
	{
		int index = UnityEngine.Random.Range(0, list.Count);
		return list[index];
	}

	public static string GetStringValue(this Hashtable hashtable, string key)
	{
		// A missing key gives null from the Hashtable, and ToString then throws; the catch logs
		// and returns an empty string.
		try {
			return hashtable[key].ToString();
		} catch (Exception) {
			Debug.LogError("Can't find string value for key '"+key+"'. Are you sure this is spelled correctly?");
			return string.Empty;
		}
	}

	public static string GetStringValue(this Hashtable hashtable, string key, string defaultValue)
	{
		if (hashtable.ContainsKey(key))
		{
			return hashtable.GetStringValue(key);
		}
		else
		{
			return defaultValue;
		}
	}

	public static int GetIntValue(this Hashtable hashtable, string key)
	{
		// Throws for a missing key or for text that int.Parse rejects; the overload with a default
		// only protects against a missing key.
		return int.Parse(hashtable[key].ToString());
	}

	public static int GetIntValue(this Hashtable hashtable, string key, int defaultValue)
	{
		if (hashtable.ContainsKey(key))
		{
			return hashtable.GetIntValue(key);
		}
		else
		{
			return defaultValue;
		}
	}

	public static float GetFloatValue(this Hashtable hashtable, string key)
	{
		return float.Parse(hashtable[key].ToString());
	}

	public static float GetFloatValue(this Hashtable hashtable, string key, float defaultValue)
	{
		if (hashtable.ContainsKey(key))
		{
			return hashtable.GetFloatValue(key);
		}
		else
		{
			return defaultValue;
		}
	}

	public static bool GetBoolValue(this Hashtable hashtable, string key)
	{
		return bool.Parse(hashtable[key].ToString());
	}
	
	public static bool GetBoolValue(this Hashtable hashtable, string key, bool defaultValue)
	{
		if (hashtable.ContainsKey(key))
		{
			return hashtable.GetBoolValue(key);
		}
		else
		{
			return defaultValue;
		}
	}

	public static Transform FindRecursive(this Transform transform, string name)
	{
		// Find checks direct children first, and only then the search goes depth-first through
		// each child's subtree.
		Transform result = transform.Find(name);
		if (result != null)
		{
			return result;
		}
		for (int i = 0, count = transform.childCount; i < count; i++)
		{
			Transform child = transform.GetChild(i);
			result = child.FindRecursive(name);
			if (result != null)
			{
				return result;
			}
		}
		return null;
	}


	/// <summary>
	/// One generator for every shuffle, so two shuffles in the same clock tick still differ.
	/// </summary>
	private static System.Random s_random = new System.Random();

	/// <summary>
	/// Fisher-Yates: each step swaps position n with a random index from 0 to n, for n from Count-1
	/// down to 1.
	/// </summary>
	public static void Shuffle<T>(this IList<T> list)
	{
		int n = list.Count;
		while (n > 1)
		{
			n--;
			int k = s_random.Next(n + 1);
			T value = list[k];
			list[k] = list[n];
			list[n] = value;
		}
	}

	public static string ToDelimitedString<T>(this List<T> list, string seperator = ",")
	{
		return string.Join(seperator, System.Array.ConvertAll(list.ToArray(), x => x.ToString()));
	}
}
