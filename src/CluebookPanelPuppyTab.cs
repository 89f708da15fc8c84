/*
 * Puppy tab of the clue book: each time it is enabled it hides the previous and next page buttons,
 * and its rename button opens NamePuppyPanel with StoryNaming turned off.
 */
using UnityEngine;


using UnityEngine.UI;

public class CluebookPanelPuppyTab : MonoBehaviour
{
	[SerializeField]
	private GameObject m_prevButton;
	
	[SerializeField]
	private GameObject m_nextButton;
	
	private void Start()
	{
	}

    private void Update()
    {
    }

    private void OnEnable()
	{
		m_prevButton.SetActive(false);
		m_nextButton.SetActive(false);
	}
	
	private void OnDisable()
	{
		
	}
	
	public void OnRenamePuppyButtonClick()
	{
		PanelManager.Instance.AddPanel("NamePuppyPanel");
		NamePuppyPanel.Instance.StoryNaming = false;
	}
}
