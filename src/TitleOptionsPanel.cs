/*
 * Title-screen variant of the sound options that adds clear-save, email and charms buttons. Each
 * of these removes this panel first and then opens the next one. The email path goes through an
 * age gate, which either opens the email panel or reopens this panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitleOptionsPanel : SoundOptionsPanel
{
	#region Serialized Vars	
	[SerializeField] private Button 	m_clearSaveDataButton;
	[SerializeField] private Button 	m_emailButton;
	[SerializeField] private Button		m_charmsButton;
	#endregion

	#region Unity Methods
	protected override void Awake()
	{
		base.Awake();

		m_clearSaveDataButton.onClick.AddListener( delegate() { OnClearSaveDataButtonClicked(); } );
		m_emailButton.onClick.AddListener( delegate() { OnEmailButtonClicked(); } );
		m_charmsButton.onClick.AddListener( delegate() { OnCharmsButtonClicked(); } );
	}
	#endregion

	#region Private Methods
	private void OnClearSaveDataButtonClicked()
	{
		PanelManager.Instance.RemovePanel( gameObject );
		PanelManager.Instance.AddPanel( "ClearSaveDataPanel" );
	}

	private void OnEmailButtonClicked()
	{
		PanelManager.Instance.RemovePanel( gameObject );
		AgeGatePanel.Show(delegate() {
			PanelManager.Instance.AddPanel("EmailPanel");
		}, delegate() {
			// The gate's second callback re-adds this same panel object.
			PanelManager.Instance.AddPanel( gameObject );
		});
	}

	private void OnCharmsButtonClicked()
	{
		PanelManager.Instance.RemovePanel( gameObject );
		PanelManager.Instance.AddPanel( "CharmsPanel" );
	}
	#endregion
}
