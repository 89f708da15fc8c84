using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using GARVETEC;

/// <summary>
/// Celebration screen shown when the game is finished. The static instance is set in Awake.
/// </summary>
public class GameCompletePanel : MonoBehaviour {
	
	private static GameCompletePanel s_instance;
	
	public static GameCompletePanel Instance {
		get { return s_instance; }
	}
	
	[SerializeField] private Text m_nameText;
	[SerializeField] private Transform m_hideForSnapshot;

	public Text NameText {
		get { return m_nameText; }
	}
	
	private void Awake() {
		s_instance = this;
	}
	
	private void OnEnable() {
		Debug.Log("GameCompletePanel.OnEnable()");
		
		Debug.Log( NamePlayerPanel.Instance.PlayerName );
		
		// Reads the name from NamePlayerPanel.Instance, so that panel must already exist when this
		// one is enabled.
		NameText.text = NamePlayerPanel.Instance.PlayerName;
		
		GoogleAnalyticsV4.instance.LogScreen("Game Complete Screen");
		
		StartCoroutine(PlayAudioFanfare());
	}
	
	/// <summary>
	/// Music fades out before the cheer starts. Title music resumes about 2.2 s after enable unless
	/// the panel is disabled first, which stops the coroutine.
	/// </summary>
	private IEnumerator PlayAudioFanfare () {
		AudioManager.Instance.FadeMusicTo( 0.0f, 0.15f );
		yield return new WaitForSeconds( 0.1f );
		AudioManager.Instance.PlaySfx( "sfx_cheer_1" );
		yield return new WaitForSeconds( 2.1f );
		AudioManager.Instance.PlayMusic("title_party_mix");
	}
	
	private void OnDisable() {
		StopAllCoroutines();
		// A snapshot cut short here would otherwise leave the hidden part hidden.
		m_hideForSnapshot.gameObject.SetActive( true );
	}
	
	public void OnNextButtonClick() {
		TransitionPanel.DoTransition(delegate() {
			PanelManager.Instance.RemovePanel(gameObject);
			PanelManager.Instance.RemovePanel("ChapterSelectPanel");
			PanelManager.Instance.AddPanel("TitlePanel");

			CharmsPanel.ShowWithRatePromptOnDisable();
		});
	}

	private void OnSnapshotButtonClick() {
		// Hidden before capture so it is absent from the screenshot. It is shown again at the end
		// of SaveToCameraRoll.
		m_hideForSnapshot.gameObject.SetActive( false );
		StartCoroutine( SaveToCameraRoll() );
	}

	private IEnumerator SaveToCameraRoll() {
		// Wait for end of paint so we have the UI on screen when we capture it.
		yield return new WaitForEndOfFrame();

		ScreenshotUtils.CaptureScreenshot( "screenshot.png" );

		// Wait for end of paint so we have the UI on screen when we capture it.
		yield return new WaitForEndOfFrame();

		CameraFlashPanel.Display();

		CharmManager.Instance.IncrementCharmValue( "SNAP_SHOT_ARTIST", 1.0f );
		
		// The path must match the file name passed to CaptureScreenshot above.
		F84SaveToCameraRoll.SavePNGToCameraRoll( Application.persistentDataPath + "/screenshot.png" );

		m_hideForSnapshot.gameObject.SetActive( true );
	}

	private void OnDestroy () {
		if (s_instance == this) {
			s_instance = null;
		}
	}
}
