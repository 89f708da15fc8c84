/*
 * Loads garment definitions from the xml/garment_definitions resource into two static tables, one
 * keyed by garment name and one by character and then chapter index. LoadDefinitions walks root,
 * character, chapter and garment elements, skipping non-element nodes at each level, and builds
 * each definition through GetFromXmlNode. Storage is created up front for Nancy, Bess and George,
 * with six chapter lists each. Both tables must be loaded before use, and a second call replaces
 * them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

public class GarmentDefinition
{
	public enum GarmentCategory
	{
		Top
	}
	
	/// <summary>
	/// Keyed by garment name; null until LoadDefinitions runs.
	/// </summary>
	private static Dictionary<string, GarmentDefinition> s_garmetDefinitions;
	public static Dictionary<string, GarmentDefinition> GarmentDefinitions { get { return s_garmetDefinitions; } }
	
	/// <summary>
	/// Maps each character to six chapter lists of garments, kept in XML order.
	/// </summary>
	private static Dictionary<Character.CharacterName, List<List<GarmentDefinition>>> s_characterChapterGarmentDefinitions;
	public static Dictionary<Character.CharacterName, List<List<GarmentDefinition>>> CharacterChapterGarmentDefinitions { get { return s_characterChapterGarmentDefinitions; } }
	
	private string m_name;
	public string Name { get { return m_name; } }
	
	private string m_imageName;
	public string ImageName { get { return m_imageName; } }
	
	private string m_thumbnailName;
	public string ThumbnailName { get { return m_thumbnailName; } }
	
	private GarmentCategory m_category;
	public GarmentCategory Category { get { return m_category; } }
	
	private float m_imageXOffset;
	public float ImageXOffset { get { return m_imageXOffset; } }
	
	private float m_imageYOffset;
	public float ImageYOffset { get { return m_imageYOffset; } }
	
	public GarmentDefinition(string name, string imageName, string thumbnailName, GarmentCategory category, float imageXOffset, float imageYOffset)
	{
		m_name = name;
		m_imageName = imageName;
		m_thumbnailName = thumbnailName;
		m_category = category;
		m_imageXOffset = imageXOffset;
		m_imageYOffset = imageYOffset;
	}
	
	public static void LoadDefinitions()
	{
		s_garmetDefinitions = new Dictionary<string, GarmentDefinition>();
		
		// Initialize storage
		s_characterChapterGarmentDefinitions = new Dictionary<Character.CharacterName, List<List<GarmentDefinition>>>(3);
		// Only these three characters get storage; a character element naming any other
		// CharacterName member throws KeyNotFoundException when its garments are added.
		InitializeStorage(Character.CharacterName.Nancy);
		InitializeStorage(Character.CharacterName.Bess);
		InitializeStorage(Character.CharacterName.George);
		
		TextAsset xmlDefinitions = Resources.Load("xml/garment_definitions") as TextAsset;
		XmlDocument xmlDocument = new XmlDocument();
		// The asset text is parsed here, so the asset can be unloaded at the end without affecting
		// the definitions.
		xmlDocument.LoadXml(xmlDefinitions.text);
		
		XmlNodeList childNodes = xmlDocument.DocumentElement.ChildNodes;
		int count = childNodes.Count;
		for (int index = 0; index < count; ++index)
		{
			XmlNode node = childNodes[index];
			
			// Skip comments
			if (node.NodeType != XmlNodeType.Element)
				continue;
			
			XmlElement element = (XmlElement) node;
			// The name attribute must parse to a CharacterName; a missing attribute or an unknown
			// name throws and ends the load.
			Character.CharacterName characterName = (Character.CharacterName)System.Enum.Parse(typeof(Character.CharacterName), element.Attributes["name"].InnerText);
			
			XmlNodeList chapterNodes = element.ChildNodes;
			int numChapterNodes = chapterNodes.Count;
			// Counts chapter elements only, so comments between them shift no chapter.
			int chapterIndex = -1;
			for (int chapterNodeIndex = 0; chapterNodeIndex < numChapterNodes; ++chapterNodeIndex)
			{
				XmlNode chapterNode = chapterNodes[chapterNodeIndex];
				if (chapterNode.NodeType != XmlNodeType.Element) continue;
				++chapterIndex;
				
				XmlNodeList garmentNodes = chapterNode.ChildNodes;
				int numGarmentNodes = garmentNodes.Count;
				for (int garmentNodeIndex = 0; garmentNodeIndex < numGarmentNodes; ++garmentNodeIndex)
				{
					XmlNode garmentNode = garmentNodes[garmentNodeIndex];
					
					if (garmentNode.NodeType != XmlNodeType.Element) continue;
					
					GarmentDefinition def = GetFromXmlNode(garmentNode);
					// A name already seen keeps its first definition in this table, but the
					// chapter list below still gets the duplicate.
					if (!s_garmetDefinitions.ContainsKey(def.Name))
					{
						s_garmetDefinitions.Add(def.Name, def);
					}
					
					// An index of 6 or more throws because only 6 chapter lists exist.
					s_characterChapterGarmentDefinitions[characterName][chapterIndex].Add(def);
				}
			}
		}
		
		Resources.UnloadAsset(xmlDefinitions);
	}
	
	private static void InitializeStorage(Character.CharacterName character)
	{
		// A capacity of 4 per chapter is only a starting size; the lists grow past it.
		s_characterChapterGarmentDefinitions[character] = new List<List<GarmentDefinition>>(6);
		for (int i = 0; i < 6; ++i)
		{
			s_characterChapterGarmentDefinitions[character].Add(new List<GarmentDefinition>(4));
		}
	}
	
	/// <summary>
	/// Reads the name, image, category, xOffset and yOffset attributes; if any is missing the
	/// lookup gives null and throws. Category must name Top, in any letter case, since Top is the
	/// only member.
	/// </summary>
	private static GarmentDefinition GetFromXmlNode(XmlNode xmlNode)
	{
		string name = xmlNode.Attributes["name"].InnerText;
		string image = xmlNode.Attributes["image"].InnerText;
		string thumb = string.Empty;
		// Category names are parsed ignoring case; offsets use the invariant culture, as the XML
		// writes them with a decimal point whatever the device's locale.
		GarmentCategory category = (GarmentCategory)System.Enum.Parse(typeof(GarmentCategory), xmlNode.Attributes["category"].InnerText, true);
		float imageXOffset = float.Parse(xmlNode.Attributes["xOffset"].InnerText, System.Globalization.CultureInfo.InvariantCulture);
		float imageYOffset = float.Parse(xmlNode.Attributes["yOffset"].InnerText, System.Globalization.CultureInfo.InvariantCulture);
		
		return new GarmentDefinition(name, image, thumb, category, imageXOffset, imageYOffset);
	}
}
