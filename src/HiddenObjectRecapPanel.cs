using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Recap after a hidden-object page: the good-job header, the objects that were found and the star
/// rating. RecapPanel completes the page and leaves.
/// </summary>
public class HiddenObjectRecapPanel : RecapPanel
{
	#region Static Methods
	/// <summary>
	/// Stores the found objects and the rating on the panel before AddPanel, so OnEnable shows them.
	/// </summary>
	public static void Display(List<HiddenObjectDefinition> foundDefinitions, int starRating)
	{
		GameObject recapPanelGo = PanelManager.Instance.GetPanel("HiddenObjectRecapPanel");
		HiddenObjectRecapPanel recapPanel = recapPanelGo.GetComponent<HiddenObjectRecapPanel>();
		recapPanel.m_foundDefinitions = foundDefinitions;
		recapPanel.m_starRating = starRating;

		PanelManager.Instance.AddPanel(recapPanel.gameObject);
	}
	#endregion

	#region Serialized Vars
	[SerializeField] private List<GameObject>	m_stars;
	[SerializeField] private Text				m_goodJobHeader;
	[SerializeField] private Transform			m_foundObjectsRoot;
	#endregion

	#region Private Vars
	private List<HiddenObjectDefinition>		m_foundDefinitions = new List<HiddenObjectDefinition>();
	private int									m_starRating;
	#endregion

	#region Unity Methods
	protected override void OnEnable()
	{
		m_goodJobHeader.text = ChapterManager.Instance.SelectedPage.GoodJobMessage;

		base.OnEnable();

		foreach (HiddenObjectDefinition definition in m_foundDefinitions)
		{
			GameImage image = GameImage.CreateImage(definition.Thumbnail);
			image.transform.SetParent(m_foundObjectsRoot);
			image.transform.localScale = Vector3.one;
			image.Image.rectTransform.SetMaxSize(80f);
		}

		// Stars enter one after another, at 0.6s, 0.9s and 1.2s.
		float delay = 0.3f;
		for (int i = 0, count = m_stars.Count; i < count; ++i)
		{
			m_stars[i].SetActive(i < m_starRating);
			delay += 0.3f;

			if (i < m_starRating)
			{
				m_stars[i].GetComponent<HiddenObjectRecapStar>().Enter(delay);
			}
		}
	}

	private void OnDisable()
	{
		m_foundObjectsRoot.DestroyAllChildren();
	}
	#endregion
}
