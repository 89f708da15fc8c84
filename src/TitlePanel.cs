/*
 * Title screen that starts the title music, wires the play, charms and options buttons, and
 * mirrors the game pause state onto its child animations. It subscribes to the pause events in
 * OnEnable and unsubscribes in OnDisable, so a hidden title screen does not react. Play runs the
 * transition effect and switches to chapter select at its midpoint.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitlePanel : MonoBehaviour
{
	#region Serialized Vars
	[SerializeField] private Button 		m_playButton;
	[SerializeField] private Button			m_charmsButton;
	[SerializeField] private Button			m_optionsButton;
	#endregion

	#region Unity Methods
	private void Awake()
	{
		m_playButton.onClick.AddListener( delegate() { OnPlayButtonClicked(); } );
		m_charmsButton.onClick.AddListener( delegate() { OnCharmsButtonClicked(); } );
		m_optionsButton.onClick.AddListener( delegate() { OnOptionsButtonClicked(); } );

		AudioManager.Instance.PlayMusic( "title_full", 1f, true, 1f, false);
	}

	private void OnEnable()
	{
		GameStateManager.GamePause += OnGamePause;
		GameStateManager.GameUnpause += OnGameUnpause;

		// Applies the current pause state at once, because the events only report changes made
		// after subscribing.
		if ( GameStateManager.Instance.GamePaused )
		{
			OnGamePause();
		}
		else
		{
			OnGameUnpause();
		}

        GoogleAnalyticsV4.instance.LogScreen("Title Screen");
        
        // Switches back to the full title track only while the party mix is playing; the Instance
        // check skips this when no AudioManager exists.
        if (AudioManager.Instance && AudioManager.Instance.MusicTrackClipName == "title_party_mix") {
        	AudioManager.Instance.PlayMusic( "title_full", 1f, true, 1f, true);
        }
	}

	private void OnDisable()
	{
		GameStateManager.GamePause -= OnGamePause;
		GameStateManager.GameUnpause -= OnGameUnpause;
	}
	#endregion
	
	#region Game Event Callbacks
	private void OnGamePause()
	{
		GameObjectAnimationUtil.PauseAllChildAnimations(transform);
	}
	
	private void OnGameUnpause()
	{
		GameObjectAnimationUtil.ResumeAllChildAnimations(transform);
	}
	#endregion
	
	#region Private Methods
	private void OnPlayButtonClicked()
	{
		// The panel switch happens in the midpoint callback, while the transition covers the
		// screen.
		TransitionPanel.DoTransition( delegate() {
			PanelManager.Instance.SwitchPanel( gameObject, "ChapterSelectPanel" );
		} );
	}

	private void OnStoryComplete()
	{
		PanelManager.Instance.AddPanel( "NamePuppyPanel" );
		NamePuppyPanel.Instance.StoryNaming = true;
	}

	private void OnCharmsButtonClicked()
	{
		PanelManager.Instance.AddPanel( "CharmsPanel" );
	}

	private void OnOptionsButtonClicked()
	{
		PanelManager.Instance.AddPanel( "TitleOptionsPanel" );
	}
	#endregion
}
