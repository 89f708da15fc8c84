using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One scene of a cutscene, built under the stage from its scene element: the background, then
/// each layer with its props, then the actors (always with a "Delay" actor), and its actions.
/// </summary>
public class CutsceneScene
{
	private RectTransform m_stage;
	private StoryDialogueBox m_dialogueBox;
	private RectTransform m_root;
	private Dictionary<string, Transform> m_layers = new Dictionary<string, Transform>();
	private Dictionary<string, CutsceneActor> m_actors = new Dictionary<string, CutsceneActor>();
	private List<CutsceneAction> m_actions = new List<CutsceneAction>();
	private List<string> m_registeredImages;

	/// <summary>
	/// Every image name loaded is added to registeredImages so the cutscene can unload it later.
	/// </summary>
	public CutsceneScene(XmlElement element, RectTransform stage, StoryDialogueBox dialogueBox, List<string> registeredImages)
	{
		m_stage = stage;
		m_dialogueBox = dialogueBox;
		m_registeredImages = registeredImages;

		m_root = CreateNode("Scene", stage);
		if (element.HasAttribute("background"))
		{
			CreateImage(element.GetAttribute("background"), "Background", m_root);
		}

		foreach (XmlNode node in element.ChildNodes)
		{
			XmlElement child = node as XmlElement;
			if (child == null)
			{
				continue;
			}

			switch (child.Name)
			{
				case "layer":
					CreateLayer(child);
					break;
				case "actor":
					CreateActor(child.GetAttribute("name"), child);
					break;
				case "action":
					m_actions.Add(CreateAction(child));
					break;
			}
		}

		if (!m_actors.ContainsKey("Delay"))
		{
			CreateActor("Delay", null);
		}
	}

	public RectTransform Stage
	{
		get { return m_stage; }
	}

	public StoryDialogueBox DialogueBox
	{
		get { return m_dialogueBox; }
	}

	public List<CutsceneAction> Actions
	{
		get { return m_actions; }
	}

	public CutsceneActor GetActor(string actorName)
	{
		CutsceneActor actor;
		m_actors.TryGetValue(actorName, out actor);
		return actor;
	}

	public Transform GetLayer(string layerName)
	{
		Transform layer;
		m_layers.TryGetValue(layerName, out layer);
		return layer;
	}

	/// <summary>
	/// Removes everything the scene built under the stage at once, so a cutscene shown next finds
	/// none of it.
	/// </summary>
	public void Cleanup()
	{
		if (m_root != null)
		{
			UnityEngine.Object.DestroyImmediate(m_root.gameObject);
		}
	}

	private void CreateLayer(XmlElement element)
	{
		RectTransform layer = CreateNode(element.GetAttribute("name"), m_root);
		m_layers[layer.name] = layer;

		// Props are what animator and click-button actions find by name under the stage.
		foreach (XmlNode node in element.ChildNodes)
		{
			XmlElement prop = node as XmlElement;
			if (prop == null || prop.Name != "prop")
			{
				continue;
			}

			string propName = prop.GetAttribute("name");
			Transform propTransform = prop.HasAttribute("image") ? CreateImage(prop.GetAttribute("image"), propName, layer) : CreateNode(propName, layer);
			propTransform.localPosition = new Vector3(GetFloat(prop, "x"), GetFloat(prop, "y"), 0.0f);

			if (prop.GetAttribute("animator") == "true")
			{
				propTransform.gameObject.AddComponent<Animator>();
			}
			if (prop.GetAttribute("button") == "true")
			{
				propTransform.gameObject.AddComponent<Button>();
			}
		}
	}

	/// <summary>
	/// Actors wait beyond the right edge of the stage until an entrance brings them in.
	/// </summary>
	private void CreateActor(string actorName, XmlElement element)
	{
		RectTransform actorTransform = CreateNode(actorName, m_root);
		actorTransform.localPosition = new Vector3(m_stage.rect.width, 0.0f, 0.0f);
		CutsceneActor actor = actorTransform.gameObject.AddComponent<CutsceneActor>();
		m_actors[actorName] = actor;

		if (element == null || !element.HasAttribute("image"))
		{
			CreateNode("Picture", actorTransform);
			return;
		}

		CreateImage(element.GetAttribute("image"), "Picture", actorTransform);

		foreach (XmlNode node in element.ChildNodes)
		{
			XmlElement pose = node as XmlElement;
			if (pose != null && pose.Name == "pose")
			{
				actor.AddPose(pose.GetAttribute("name"), pose.GetAttribute("image"));
				m_registeredImages.Add(pose.GetAttribute("image"));
			}
		}
	}

	/// <summary>
	/// The type attribute names the class: type "ActorEntrance" builds an ActorEntranceAction from
	/// all the element's attributes.
	/// </summary>
	private CutsceneAction CreateAction(XmlElement element)
	{
		Hashtable hashtable = new Hashtable();
		foreach (XmlAttribute attribute in element.Attributes)
		{
			hashtable[attribute.Name] = attribute.Value;
		}

		Type type = Type.GetType(element.GetAttribute("type") + "Action");
		return (CutsceneAction)Activator.CreateInstance(type, hashtable);
	}

	private RectTransform CreateNode(string nodeName, Transform parent)
	{
		GameObject go = new GameObject(nodeName);
		RectTransform rectTransform = go.AddComponent<RectTransform>();
		rectTransform.SetParent(parent, false);
		return rectTransform;
	}

	private Transform CreateImage(string imageName, string nodeName, Transform parent)
	{
		GameImage image = GameImage.CreateImage(imageName);
		image.gameObject.name = nodeName;
		image.transform.SetParent(parent, false);
		image.transform.localPosition = Vector3.zero;
		image.transform.localScale = Vector3.one;
		m_registeredImages.Add(imageName);
		return image.transform;
	}

	private static float GetFloat(XmlElement element, string attributeName)
	{
		return element.HasAttribute(attributeName) ? float.Parse(element.GetAttribute(attributeName), System.Globalization.CultureInfo.InvariantCulture) : 0.0f;
	}
}
