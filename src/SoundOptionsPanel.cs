/*
 * Options panel with music and sound toggles and a back button. Enabling it refreshes the button
 * labels, registers it as the "OptionsPanel" key panel and fires a game pause. Back removes it and
 * fires the matching unpause. Each toggle flips one mute channel, refreshes the labels and saves.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundOptionsPanel : MonoBehaviour
{
	#region Serialized Vars
	[SerializeField]
	private Button	m_backButton;

	[SerializeField]
	private Button m_musicButton;

	[SerializeField]
	private Button m_soundButton;
	#endregion

	#region Public Properties
	public delegate void BackClickHandler();
	#endregion

	#region Unity Methods
	/// <summary>
	/// Virtual so a subclass can wire extra buttons after calling base.Awake.
	/// </summary>
	protected virtual void Awake()
	{
		m_backButton.onClick.AddListener( delegate() { OnBackButtonClicked(); } );
		m_musicButton.onClick.AddListener( delegate() { OnMusicButtonClicked(); } );
		m_soundButton.onClick.AddListener( delegate() { OnSoundButtonClicked(); } );
	}

	private void OnEnable()
	{
		UpdateAudioButtonsText();
		
		PanelManager.Instance.SetKeyPanel( "OptionsPanel", gameObject );

		GameStateManager.Instance.FireGamePause();
	}
	
	private void OnDisable()
	{
	}
	#endregion

	#region Private Methods
	private void OnBackButtonClicked()
	{
		PanelManager.Instance.RemovePanel( gameObject );
		GameStateManager.Instance.FireGameUnpause();
	}
	
	private void OnMusicButtonClicked()
	{
		AudioManager.Instance.ToggleChannelMute( AudioTrack.ChannelType.Music );
		UpdateAudioButtonsText();
        // Saves immediately after the toggle so the new mute state is written right away.
        GameStateManager.Instance.Save();
	}
	
	private void OnSoundButtonClicked()
	{
		AudioManager.Instance.ToggleChannelMute( AudioTrack.ChannelType.Sfx );
		UpdateAudioButtonsText();
        GameStateManager.Instance.Save();
	}

	private void UpdateAudioButtonsText()
	{
		// Labels are read back from AudioManager's current mute state, so muted music shows the
		// BUTTON_MUSIC_OFF text.
		m_musicButton.GetComponentInChildren<Text>().text = AudioManager.Instance.IsChannelMuted( AudioTrack.ChannelType.Music ) ? Strings.Get( "BUTTON_MUSIC_OFF" ) : Strings.Get( "BUTTON_MUSIC_ON" );
		m_soundButton.GetComponentInChildren<Text>().text = AudioManager.Instance.IsChannelMuted( AudioTrack.ChannelType.Sfx ) ? Strings.Get( "BUTTON_SOUND_OFF" ) : Strings.Get( "BUTTON_SOUND_ON" );
	}
	#endregion
}
