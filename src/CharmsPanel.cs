/*
 * Lists charms with an earned marker for each and closes back to whoever opened it. Opening
 * through ShowWithRatePromptOnDisable requests a single rate prompt for the next time the panel is
 * disabled, and ReturningToGameplay, set by the opener, makes the back button unpause the game.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharmsPanel : MonoBehaviour {

	[SerializeField]
	private Button m_backButton;

	[SerializeField]
	private GameObject m_popup;

	[SerializeField]
	private Transform m_charms;

	private bool m_returningToGameplay = false;

	private bool m_showRatePromptOnDisable = false;

	public bool ReturningToGameplay
	{
		get {
			return m_returningToGameplay;
		}
		set {
			m_returningToGameplay = value;
		}
	}

	public static void ShowWithRatePromptOnDisable() {
		GameObject panelObj = PanelManager.Instance.GetPanel("CharmsPanel");
		CharmsPanel panel = panelObj.GetComponent<CharmsPanel>();
		panel.m_showRatePromptOnDisable = true;
		PanelManager.Instance.AddPanel(panelObj);
	}
	
	private void Awake() {
		m_backButton.onClick.AddListener(() => {
			OnBackButtonClicked();
		});
	}

	private void Start() {
		if(m_popup != null) {
			m_popup.SetActive(false);
		}
	}

	private void OnEnable() {

		int count = CharmManager.Instance.Charms.Count;
		for(int i = 0; i < count; i++) {
			// Child i's name is the key into Charms, so children must be named after charms and be
			// at least as many; a value of 1 or more marks the charm earned.
			Transform charm = m_charms.GetChild(i);
			charm.Find("earned").gameObject.SetActive(CharmManager.Instance.Charms[charm.name] >= 1f);
		}

		GoogleAnalyticsV4.instance.LogScreen("Charms Screen");
	}

	private void OnDisable() {
		if(m_showRatePromptOnDisable) {
			F84RateOurApp.Show(Strings.Get ("TITLE_FULL"), () => {
				// Saving is run as the prompt's callback.
				GameStateManager.Instance.Save();	
			});
			// Reset so the prompt appears only once per request.
			m_showRatePromptOnDisable = false;
		}
	}

	private void OnBackButtonClicked() {
		PanelManager.Instance.RemovePanel(this.gameObject);
		if(ReturningToGameplay) {
			GameStateManager.Instance.FireGameUnpause();
			ReturningToGameplay = false;
		}
	}
}
