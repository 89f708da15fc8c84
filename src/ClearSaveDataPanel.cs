/*
 * Confirms clearing saved data: yes clears it, and either answer reopens the options panel and
 * removes this one.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClearSaveDataPanel : MonoBehaviour {

	[SerializeField]
	private Button m_yesButton;

	[SerializeField]
	private Button m_noButton;

	private void Awake() {
		m_yesButton.onClick.AddListener(() => {
			OnYesButtonClicked();
		});

		m_noButton.onClick.AddListener(() => {
			OnNoButtonClicked();
		});

		// Logged in Awake, so the screen view is recorded only when the object first wakes, not on
		// every showing.
		GoogleAnalyticsV4.instance.LogScreen("Clear Save Data Screen");
	}

	private void OnYesButtonClicked() {
		GameStateManager.Instance.ClearSaveData();
		PanelManager.Instance.AddPanel(PanelManager.Instance.GetKeyPanel("OptionsPanel"));
		PanelManager.Instance.RemovePanel(this.gameObject);
	}

	private void OnNoButtonClicked() {
		PanelManager.Instance.AddPanel(PanelManager.Instance.GetKeyPanel("OptionsPanel"));
		PanelManager.Instance.RemovePanel(this.gameObject);
	}
}
