/*
 * Story screen whose continue button opens the puppy naming panel and flags it as part of the
 * story flow.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoryPanel : MonoBehaviour
{
	#region Serialized Vars
	[SerializeField]
	private Button 		m_continueButton;
	#endregion

	#region Unity Methods
	private void Awake()
	{
		m_continueButton.onClick.AddListener( delegate() { OnContinueButtonClicked(); } );
	}
	#endregion

	#region Private Methods
	private void OnContinueButtonClicked()
	{
		PanelManager.Instance.AddPanel( "NamePuppyPanel" );
		// Set after AddPanel, reaching the panel through its static Instance.
		NamePuppyPanel.Instance.StoryNaming = true;
	}
	#endregion
}
