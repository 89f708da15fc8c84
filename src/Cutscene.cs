using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// A cutscene read from XML under the stage: its scenes play one after another and each scene's
/// actions run in order, every action waiting for the one before it to complete.
/// </summary>
public class Cutscene
{
	public static event Action OnFinalActionStarted;

	private RectTransform m_stage;
	private StoryDialogueBox m_dialogueBox;
	private List<XmlElement> m_sceneElements = new List<XmlElement>();
	private List<string> m_registeredImages = new List<string>();

	private CutsceneScene m_scene;
	private int m_sceneIndex = -1;
	private int m_actionIndex;
	private CutsceneAction m_currentAction;
	private Action m_onComplete;
	private bool m_skipped;

	/// <summary>
	/// Reads the cutscene file at a Resources path, e.g. "xml/cutscenes/cluebook_intro", and builds
	/// its first scene.
	/// </summary>
	public static Cutscene Create(string resourcePath, RectTransform stage, StoryDialogueBox dialogueBox)
	{
		Cutscene cutscene = new Cutscene();
		cutscene.m_stage = stage;
		cutscene.m_dialogueBox = dialogueBox;

		TextAsset data = Resources.Load(resourcePath) as TextAsset;
		XmlDocument document = new XmlDocument();
		document.LoadXml(data.text);

		foreach (XmlNode node in document.DocumentElement.ChildNodes)
		{
			if (node is XmlElement && node.Name == "scene")
			{
				cutscene.m_sceneElements.Add((XmlElement)node);
			}
		}

		if (cutscene.m_sceneElements.Count > 0)
		{
			cutscene.BuildScene(0);
		}
		return cutscene;
	}

	/// <summary>
	/// onComplete runs once after the last action completes, never after Skip.
	/// </summary>
	public void Execute(Action onComplete)
	{
		m_onComplete = onComplete;
		RunNextAction();
	}

	/// <summary>
	/// Stops the running action; nothing further runs and the Execute callback is dropped.
	/// </summary>
	public void Skip()
	{
		m_skipped = true;
		m_onComplete = null;

		if (m_currentAction != null)
		{
			m_currentAction.Skip();
			m_currentAction = null;
		}
	}

	public void Cleanup()
	{
		if (m_scene != null)
		{
			m_scene.Cleanup();
			m_scene = null;
		}
	}

	public void UnloadRegisteredImages()
	{
		for (int i = 0, count = m_registeredImages.Count; i < count; i++)
		{
			AssetManager.UnloadAsset(m_registeredImages[i]);
		}
		m_registeredImages.Clear();
	}

	private void BuildScene(int sceneIndex)
	{
		Cleanup();
		m_sceneIndex = sceneIndex;
		m_actionIndex = 0;
		m_scene = new CutsceneScene(m_sceneElements[sceneIndex], m_stage, m_dialogueBox, m_registeredImages);
	}

	private void RunNextAction()
	{
		if (m_skipped)
		{
			return;
		}

		// A finished scene makes way for the next one; after the last scene the cutscene ends.
		while (m_scene == null || m_actionIndex >= m_scene.Actions.Count)
		{
			if (m_sceneIndex >= m_sceneElements.Count - 1)
			{
				m_currentAction = null;
				Action onComplete = m_onComplete;
				m_onComplete = null;
				if (onComplete != null)
				{
					onComplete();
				}
				return;
			}
			BuildScene(m_sceneIndex + 1);
		}

		m_currentAction = m_scene.Actions[m_actionIndex];
		m_actionIndex++;
		m_currentAction.OnActionComplete = RunNextAction;

		if (m_sceneIndex == m_sceneElements.Count - 1 && m_actionIndex == m_scene.Actions.Count && OnFinalActionStarted != null)
		{
			OnFinalActionStarted();
		}

		m_currentAction.Execute(m_scene);
	}
}
