/*
 * Tabbed cluebook popup built on the slide-in popup base, with suspects at tab 0, clues at tab 1
 * and a third tab tied to the programming option. The static entry points set fields on the shared
 * panel object before AddPanel, and OnEnable reads them to choose how to present it. Normal mode
 * slides in with a close button; PostRecap appears instantly over a background with a continue
 * button that runs a completion callback. While open it lowers the music volume and on disable
 * restores it if the same track is still playing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CluebookPanel : AnimatedPopupPanel {

	private enum CluebookMode {
		Normal,
		PostRecap
	}

	[System.Serializable]
	private struct Tab {
		public Button TabButton;
		public GameObject TabObject;
	}

	[SerializeField]
	private List<Tab> m_tabs;

	[SerializeField]
	private Sprite m_selectedTabSprite;

	[SerializeField]
	private Sprite m_unselectedTabSprite;

	[SerializeField]
	private Button m_closeButton;

	[SerializeField]
	private Text m_puppyNameText;

	[SerializeField]
	private CluebookPopupQueue m_popupQueue;

	[SerializeField]
	private GameObject m_background;

	[SerializeField]
	private Button m_continueButton;

	/// <summary>
	/// Mode persists between showings until the continue button sets it back to Normal.
	/// </summary>
	private CluebookMode m_mode = CluebookMode.Normal;
	private bool m_showInstant = false;
	private bool m_showCloseButton = true;
	private bool m_showBackground = false;
	private bool m_showContinueButton = false;
	private bool m_goToProgrammingTab = false;
	private bool m_showProgrammingTab = true;

	private System.Action m_onComplete;

	private string m_musicTrack;
	
	public static void ShowCluesAtCurrentChapterAndPage(System.Action onComplete) {
		GameObject panelObj = PanelManager.Instance.GetPanel("CluebookPanel");
		CluebookPanel panel = panelObj.GetComponent<CluebookPanel>();

		panel.m_mode = CluebookMode.PostRecap;
		panel.m_onComplete = onComplete;
		// PostRecap mode skips tab selection in OnEnable, so the tab chosen here is the one shown.
		panel.SetActiveTab(panel.m_tabs[1]);

		CluebookPanelClueTab clueTab = panel.m_tabs[1].TabObject.GetComponent<CluebookPanelClueTab>();
		clueTab.GoToChapterIndexAndPageIndex(ChapterManager.Instance.SelectedChapterIndex, ChapterManager.Instance.SelectedPageIndex);

		PanelManager.Instance.AddPanel(panelObj);
	}

	public static void ShowNewSuspect(System.Action onComplete) {
		GameObject panelObj = PanelManager.Instance.GetPanel("CluebookPanel");
		CluebookPanel panel = panelObj.GetComponent<CluebookPanel>();

		panel.m_mode = CluebookMode.PostRecap;
		panel.m_onComplete = onComplete;
		panel.SetActiveTab(panel.m_tabs[0]);

		CluebookPanelSuspectsTab suspectsTab = panel.m_tabs[0].TabObject.GetComponent<CluebookPanelSuspectsTab>();
		// The suspect revealed at the current chapter and page gets the new-suspect animation.
		suspectsTab.ShowNewSuspectAnimationForSuspect(ChapterManager.Instance.GetSuspectRevealedAtCurrentChapterAndPage());

		PanelManager.Instance.AddPanel(panelObj);
	}

	public static void ShowCluebookWithProgrammingDisabled() {
		GameObject panelObj = PanelManager.Instance.GetPanel("CluebookPanel");
		CluebookPanel panel = panelObj.GetComponent<CluebookPanel>();
		// This flag and the programming-tab request are both reset in OnDisable, so each applies
		// to one showing only.
		panel.m_showProgrammingTab = false;
		panel.m_mode = CluebookMode.Normal;
		PanelManager.Instance.AddPanel(panelObj);
	}

	public static void ShowCluebookAtProgrammingTab() {
		GameObject panelObj = PanelManager.Instance.GetPanel("CluebookPanel");
		CluebookPanel panel = panelObj.GetComponent<CluebookPanel>();
		// The mode is left as it is; the request is honoured only when the panel opens in Normal
		// mode.
		panel.m_goToProgrammingTab = true;

		PanelManager.Instance.AddPanel(panelObj);
	}

	private void Awake() {

		m_closeButton.onClick.AddListener(OnCloseButtonClicked);
		m_continueButton.onClick.AddListener(OnContinueButtonClicked);

		//set up tab button callbacks
		for(int i = 0, l = m_tabs.Count; i < l; i++) {
			// The struct is copied to a local so each listener captures its own tab rather than
			// the loop variable.
			Tab tab = m_tabs[i];
			tab.TabButton.onClick.AddListener(() => {
				OnTabButtonClicked(tab);
			});
		}
	}

	private void OnEnable() {

		NamePuppyPanel.NamePuppyEvent += OnNamePuppy;

		// The puppy name area shows only when a name exists and the programming tab is visible;
		// names set while open arrive through OnNamePuppy.
		if(GameStateManager.Instance.PuppyName == null || GameStateManager.Instance.PuppyName == string.Empty) {
			m_puppyNameText.transform.parent.gameObject.SetActive(false);
		} else {
			m_puppyNameText.transform.parent.gameObject.SetActive(m_showProgrammingTab);
		}

		// The suspects tab button stays hidden until at least one suspect is revealed.
		m_tabs[0].TabButton.gameObject.SetActive(CluebookManager.Instance.GetRevealedSuspects().Count > 0);
		m_tabs[2].TabButton.gameObject.SetActive(m_showProgrammingTab);

		//select mode
		switch(m_mode) {
			case CluebookMode.Normal:
				m_showInstant = false;
				m_showCloseButton = true;
				m_showBackground = false;
				m_showContinueButton = false;
				break;

			case CluebookMode.PostRecap:
				m_showInstant = true;
				m_showCloseButton = false;
				m_showBackground = true;
				m_showContinueButton = true;
				break;
		}

		Show(m_showInstant);
		m_closeButton.gameObject.SetActive(m_showCloseButton);
		m_continueButton.gameObject.SetActive(m_showContinueButton);
		m_background.SetActive(m_showBackground);

		if(m_mode == CluebookMode.Normal) {
			// Normal mode picks the programming tab when requested, else suspects if any are
			// revealed, else clues.
			if(m_goToProgrammingTab) {
				SetActiveTab(m_tabs[2]);
			} else if(CluebookManager.Instance.GetRevealedSuspects().Count > 0) {
				SetActiveTab(m_tabs[0]);
			} else {
				SetActiveTab(m_tabs[1]);
			}
		}

		//save current music and lower the volume for the cluebook
		m_musicTrack = AudioManager.Instance.MusicTrackClipName;
		AudioManager.Instance.FadeMusicTo(0.35f, 1f);

		GoogleAnalyticsV4.instance.LogScreen("ClueBook Screen");
	}

	private void OnDisable() {
		NamePuppyPanel.NamePuppyEvent -= OnNamePuppy;

		m_showProgrammingTab = true;
		m_goToProgrammingTab = false; //don't go to this tab again on subsequent opens


		// Volume is restored only if the remembered track is still playing, leaving any track
		// started meanwhile at its own level.
		if(m_musicTrack == AudioManager.Instance.MusicTrackClipName) {
			AudioManager.Instance.FadeMusicTo(AudioManager.Instance.DefaultMusicVolume, 1);
		}
	}

	private void OnNamePuppy(string newName) {
		m_puppyNameText.text = newName;
	}

	private void OnTabButtonClicked(Tab tab) {
		SetActiveTab(tab);
	}

	private void SetActiveTab(Tab activeTab) {
		int tabsCount = m_tabs.Count;
		for(int x = 0; x < tabsCount; x++) {
			Tab tab = m_tabs[x];
			// Tabs are matched by TabObject because Tab is a struct passed by value.
			bool isActive = tab.TabObject == activeTab.TabObject;

			tab.TabObject.SetActive(isActive);
			tab.TabButton.GetComponent<Image>().sprite = isActive ? m_selectedTabSprite : m_unselectedTabSprite;
		}
	}

	private void OnCloseButtonClicked() {
		m_popupQueue.ClearQueue();
		// Hide removes the panel once its fade finishes.
		Hide();
	}

	private void OnContinueButtonClicked() {
		m_popupQueue.ClearQueue();
		if(m_onComplete != null) {
			m_onComplete();
			m_onComplete = null;
		}

		// Back to Normal so the next plain open is not presented as a recap; the chapter select
		// panel is removed along with this one.
		m_mode = CluebookMode.Normal;
		PanelManager.Instance.RemovePanel("ChapterSelectPanel");
		PanelManager.Instance.RemovePanel(this.gameObject);
	}
}
