using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Chapter Select panel. Enables navigation to Chapters, which is where the meat of the game resides.
/// </summary>
public class ChapterSelectPanel : MonoBehaviour {

	/// <summary>
	/// A reference to the back button
	/// </summary>
	[SerializeField]
	private Button m_backButton;

	/// <summary>
	/// A reference to the cluebook button
	/// </summary>
	[SerializeField]
	private Button m_cluebookButton;

	/// <summary>
	/// A reference to the options button
	/// </summary>
	[SerializeField]
	private Button m_optionsButton;

	/// <summary>
	/// A reference to the charm button.
	/// </summary>
	[SerializeField]
	private Button m_charmsButton;

	private void Awake() {
		m_backButton.onClick.AddListener(() => {
			OnBackButtonClicked();
		});

		m_cluebookButton.onClick.AddListener(() => {
			OnCluebookButtonClicked();
		});

		m_optionsButton.onClick.AddListener(() => {
			OnOptionsButtonClicked();
		});

		m_charmsButton.onClick.AddListener(() => {
			OnCharmsButtonClicked();
		});
	}

	private void Start() {
	}

	/// <summary>
	/// Subscribes on every enable and unsubscribes on disable so a hidden panel never reacts to
	/// pause events.
	/// </summary>
	private void OnEnable() {

		GameStateManager.GamePause += OnGamePause;
		GameStateManager.GameUnpause += OnGameUnpause;

		// Applies the current pause state immediately, because a pause fired while the panel was
		// disabled was not received.
		if(GameStateManager.Instance.GamePaused) {
			OnGamePause();
		} else {
			OnGameUnpause();
		}

		// The last argument is true only when the instrumental title track is playing, letting the
		// full version take over from it.
		AudioManager.Instance.PlayMusic("title_full", 1f, true, 1f, AudioManager.Instance.MusicTrackClipName == "title_instrumental");

		GoogleAnalyticsV4.instance.LogScreen("Chapter Select Screen");
	}

	private void OnDisable() {
		GameStateManager.GamePause -= OnGamePause;
		GameStateManager.GameUnpause -= OnGameUnpause;
	}

	private void OnGamePause() {
		//pause all icon animations
		GameObjectAnimationUtil.PauseAllChildAnimations(this.transform);
	}

	private void OnGameUnpause() {
		//unpause all icon animations
		GameObjectAnimationUtil.ResumeAllChildAnimations(this.transform);
	}

	private void OnBackButtonClicked() {
		// The panel switch runs inside the transition callback so the screen change is hidden by
		// the transition.
		TransitionPanel.DoTransition(() => {
			PanelManager.Instance.SwitchPanel(this.gameObject, "TitlePanel");
		});
	}

	private void OnCluebookButtonClicked() {
		PanelManager.Instance.AddPanel("CluebookPanel");
	}

	private void OnOptionsButtonClicked() {
		PanelManager.Instance.AddPanel("TitleOptionsPanel");
	}

	private void OnCharmsButtonClicked() {
		PanelManager.Instance.AddPanel("CharmsPanel");
	}
}
