/*
 * Loads hidden object definitions from the xml/hidden_objects resource into a static dictionary
 * keyed by id, taking each display name from Strings.Get(id). LoadDefinitions must run before
 * Definitions or GetDefinition is used, since the dictionary is null until then.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

public class HiddenObjectDefinition
{
	private static Dictionary<string, HiddenObjectDefinition> s_definitions;
	public static Dictionary<string, HiddenObjectDefinition> Definitions { get { return s_definitions; } }
	
	private string m_id;
	public string ID { get { return m_id; } }
	
	private string m_name;
	public string Name { get { return m_name; } }
	
	private string m_filename;
	public string Filename { get { return m_filename; } }
	
	private string m_thumbnail;
	public string Thumbnail { get { return m_thumbnail; } }
	
	public HiddenObjectDefinition(string id, string name, string filename, string thumbnail)
	{
		m_id = id;
		m_name = name;
		m_filename = filename;
		m_thumbnail = thumbnail;
	}
	
	public static void LoadDefinitions()
	{
		s_definitions = new Dictionary<string, HiddenObjectDefinition>();
		
		TextAsset xmlDefinitions = Resources.Load("xml/hidden_objects") as TextAsset;
		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.LoadXml(xmlDefinitions.text);
		
		XmlNodeList childNodes = xmlDocument.DocumentElement.ChildNodes;
		int count = childNodes.Count;
		for (int index = 0; index < count; ++index)
		{
			XmlNode node = childNodes[index];
			
			// Skip comments
			if (node.NodeType != XmlNodeType.Element)
				continue;
			
			// Each element needs id, filename and thumbnail attributes; a missing one throws.
			string id = node.Attributes["id"].InnerText;
			string filename = node.Attributes["filename"].InnerText;
			string thumbnail = node.Attributes["thumbnail"].InnerText;
			
			HiddenObjectDefinition definition = new HiddenObjectDefinition(id, Strings.Get(id), filename, thumbnail);
			
			// A repeated id makes Add throw, which ends the load and leaves later entries unread.
			s_definitions.Add(id, definition);
		}
		
		Resources.UnloadAsset(xmlDefinitions);
	}
	
	public static HiddenObjectDefinition GetDefinition(string id)
	{
		// Throws KeyNotFoundException for an unknown id rather than returning null.
		return s_definitions[id];
	}
}
