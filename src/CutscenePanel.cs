/*
 * Panel that plays a Cutscene built from a path on its stage and dialogue box, and pauses the game
 * while it runs. Display adds the panel and starts playback. On finishing or skipping, an optional
 * transition runs first. Complete then stops all tweens, cleans up, optionally unloads the
 * cutscene's images and removes the panel. Last it runs the one-shot callback and then the static
 * CompleteEvent.
 */
using System;
using UnityEngine;
using System.IO;
using UnityEngine.UI;
using Prime31.ZestKit;

public class CutscenePanel : MonoBehaviour
{
	public delegate void CompleteHandler();
	public static event CompleteHandler CompleteEvent;
	
	private Action m_onComplete;

	[SerializeField]
	private RectTransform m_stage;

	[SerializeField]
	private Button m_skipButton;
	
	[SerializeField]
	private StoryDialogueBox m_dialogueBox;
	
	private Cutscene m_cutscene;
	
	private float m_skipButtonDisplayDelay;
	
	private bool m_unloadAssetsOnComplete = true;
	private bool m_playTransitionOutro = true;
	
	public static void Display(string cutscenePath, 
		Action onComplete = null, 
		bool unloadAssetsOnComplete = true, 
		bool playTransitionOutro = true, 
		float skipButtonDisplayDelay = 0,
		bool playInstrumental = true)
	{
        CutscenePanel panel = PanelManager.Instance.AddPanel("CutscenePanel").GetComponent<CutscenePanel>();
		panel.DisplayCutscene(cutscenePath, onComplete, unloadAssetsOnComplete, playTransitionOutro, skipButtonDisplayDelay, playInstrumental);

        // Any path containing this fragment also sets the TEAM_PLAYER charm.
        if (cutscenePath.IndexOf("chapter6/page3outro") >= 0)
        {
            CharmManager.Instance.SetCharmValue("TEAM_PLAYER", 1.0f);
        }
	}
	
	private void Awake()
	{
		m_skipButton.onClick.AddListener(() => { OnSkipButtonClicked(); });
	}
	
	private void OnEnable()
	{
		Cutscene.OnFinalActionStarted += HandleOnFinalActionStarted;
	}
	
	private void OnDisable()
	{
		Cutscene.OnFinalActionStarted -= HandleOnFinalActionStarted;
	}
	
	public void DisplayCutscene(string cutscenePath, Action onComplete, bool unloadAssetsOnComplete, bool playTransitionOutro, float skipButtonDisplayDelay, bool playInstrumental)
	{
		m_onComplete = onComplete;
		
		m_dialogueBox.SetAdvanceButtonActive(false);
		m_dialogueBox.Clear();
		
		m_unloadAssetsOnComplete = unloadAssetsOnComplete;
		m_playTransitionOutro = playTransitionOutro;
		
		if(playInstrumental)
		{
			// If the instrumental is already playing, it is faded to 0.1 rather than restarted.
			if(AudioManager.Instance.MusicTrackClipName == "title_instrumental")
			{
				AudioManager.Instance.FadeMusicTo(0.1f, 1.0f);
			}
			else
			{
				AudioManager.Instance.PlayMusic("title_instrumental", 0.1f, true, 1.0f, false);
			}
		}

		
		m_skipButtonDisplayDelay = skipButtonDisplayDelay;
		// A delay of zero or less shows the skip button at once; a positive delay hides it until
		// ShowSkipButton is invoked.
		m_skipButton.gameObject.SetActive(m_skipButtonDisplayDelay <= 0);
		
		if(m_skipButtonDisplayDelay > 0)
		{
			Invoke("ShowSkipButton", m_skipButtonDisplayDelay);
		}
	
		m_cutscene = Cutscene.Create(cutscenePath, m_stage, m_dialogueBox);
		m_cutscene.Execute(OnCutsceneComplete);
		
		GameStateManager.Instance.FireGamePause();
	}
	
	private void ShowSkipButton()
	{
		m_skipButton.gameObject.SetActive(true);
	}
	
	private void HandleOnFinalActionStarted()
	{
		
	}
	
	private void OnCutsceneComplete()
	{
		if(m_playTransitionOutro)
		{
			TransitionPanel.DoTransition(Complete);
		}
		else
		{
			Complete();
		}
		
		// Unpause fires at once, even when the transition delays Complete.
		GameStateManager.Instance.FireGameUnpause();
	}
	
	private void Complete()
	{
		ZestKit.instance.stopAllTweens(false);
		m_cutscene.Cleanup();
		
		if(m_unloadAssetsOnComplete)
		{
			m_cutscene.UnloadRegisteredImages();
		}
		
		// remove, execute callback.
		PanelManager.Instance.RemovePanel(gameObject);
		
		m_cutscene = null;
		
		if(m_onComplete != null)
		{
			// The callback is cleared before it runs, so a repeated completion cannot run it
			// twice.
			Action onComplete = m_onComplete;
			m_onComplete = null;
			onComplete();
		}

		if(CompleteEvent != null)
		{
			CompleteEvent();
		}
	}
	
	private void OnSkipButtonClicked()
	{
		if(m_cutscene != null)
		{
			m_cutscene.Skip();
		}
		// Skipping uses the same completion path as a cutscene that plays to its end.
		OnCutsceneComplete();
	}
}
