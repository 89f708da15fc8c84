/*
 * Keeps one static table of text keyed by XML element name. Parse fills it from resource files,
 * and Get reads it back, turning literal backslash-n sequences and <br> into newlines and
 * returning an empty string for unknown keys.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class Strings : MonoBehaviour
{
	private static Dictionary<string, string> s_dictionary = new Dictionary<string, string>();

	public static string Get(string key)
	{
		if (s_dictionary.ContainsKey(key))
		{
			return s_dictionary[key].Replace("\\n", "\n").Replace ("<br>", "\n");
		}
	
		return string.Empty;
	}
	
	public static void Parse(string path)
	{
		// Find the XML data file.
		TextAsset data = Resources.Load(path) as TextAsset;

		// Parse the data as XML.
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		// A path with no TextAsset leaves data null, and this line then throws.
		doc.LoadXml(data.text);
		XmlElement el  = doc.DocumentElement;
		int count = el.ChildNodes.Count;

		for (int i = 0; i < count; ++i)
		{
			XmlNode node = el.ChildNodes[i];
			// Comments and other non-element nodes hold no string.
			if (node.NodeType != XmlNodeType.Element)
			{
				continue;
			}
			if (s_dictionary.ContainsKey(node.Name))
			{
				Debug.LogError("Attempted to add duplicate string: " + node.Name);
				// A duplicate ends this parse: earlier elements stay added and later ones are
				// skipped.
				return;
			}
			s_dictionary.Add(node.Name, node.InnerText);
		}
	}
}
