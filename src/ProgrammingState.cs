using System;
using UnityEngine;

/// <summary>
/// A level's own rules and introduction (the chapter states derive from it). The base keeps the
/// introduction callback for the subclass to call and handles no activation.
/// </summary>
public class ProgrammingState
{
	protected ProgrammingPanel m_programmingPanel;
	protected Action m_introductionOnComplete;

	public ProgrammingState(ProgrammingPanel programmingPanel)
	{
		m_programmingPanel = programmingPanel;
	}

	public virtual void PlayIntroduction(Action onComplete)
	{
		m_introductionOnComplete = onComplete;
	}

	public virtual bool OnCellActivated(Cell cell)
	{
		return false;
	}

	/// <summary>
	/// The animated finger placed in level space, to point at something in the level.
	/// </summary>
	protected GameObject SpawnAnchoredFinger(Vector2 anchoredPosition)
	{
		GameObject finger = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("AnimatedFinger"));
		RectTransform rectTransform = finger.GetComponent<RectTransform>();
		rectTransform.anchorMin = Vector2.zero;
		rectTransform.anchorMax = Vector2.zero;
		rectTransform.SetParent(m_programmingPanel.ScrollTransform);
		rectTransform.localScale = Vector3.one;
		rectTransform.localPosition = Vector3.zero;
		rectTransform.anchoredPosition = anchoredPosition;
		return finger;
	}
}
