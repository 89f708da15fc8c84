/*
 * Recap screen for the current page. For each of the page's clues it places a full-size image in
 * the undiscovered material, at the clue's clue book layout slot when there is one, and creates a
 * ClueButton over it. Each ClueButton completion lowers a remaining count. At zero, it waits for
 * the popup queue to go idle, removes itself and opens the clue book on the new suspect or the
 * page's clues, passing Complete along. Complete, which Skip also reaches, runs the Display
 * callback and sets clue-completion charms. OnDisable tears everything down and unloads streamed
 * assets.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using UnityEngine.UI;

public class CluebookRecapPanel : MonoBehaviour
{
    [SerializeField]
	private Transform m_clueSlotParent;	// slots in the clue book
	
	[SerializeField]
	private Transform m_clueButtonParent;	// buttons in the clue book
	
	[SerializeField]
	private Material m_undiscoveredMaterial;
	
	[SerializeField]
	private float m_maxClueSize = 2000.0f;
	
	[SerializeField]
	private float m_maxThumbSize = 85.0f;
	
	[SerializeField]
	private Button m_skipButton;
	
    [SerializeField]
	private CluebookPopupQueue m_clueBookPopupQueue;

    [SerializeField]
	private Text m_pageText;

	private int m_numCluesRemaining;	// once this reaches zero, we are done recapping
	private Action m_onComplete;
	private List<string> m_streamedAssets;
	private string m_musicTrack;
	
	/// <summary>
	/// The callback is stored on the panel before it is added, so Complete can run it later.
	/// </summary>
	public static void Display(Action onComplete)
	{
		CluebookRecapPanel panel = PanelManager.Instance.GetPanel("CluebookRecapPanel").GetComponent<CluebookRecapPanel>();
		panel.m_onComplete = onComplete;
		PanelManager.Instance.AddPanel(panel.gameObject);
	}

	private void Awake()
	{
        m_skipButton.onClick.AddListener(OnSkipButtonClicked);
	}
	
	private void OnEnable()
	{
        // Selected indices are zero-based; adding one gives chapter and page numbers, so chapter 1
        // page 2 means indices 0 and 1.
        int chapterIndex = ChapterManager.Instance.SelectedChapterIndex + 1;
        int pageIndex = ChapterManager.Instance.SelectedPageIndex + 1;
		
		if(chapterIndex == 1 && pageIndex == 2)
		{            
			// Assets stay loaded, there is no transition outro, the skip button shows at once and
			// no instrumental music plays.
			CutscenePanel.Display("xml/cutscenes/cluebook_intro", delegate 
			{
                // no on complete logic
			}, false, false, 0f, false);
		}
		else if(chapterIndex == 1 && pageIndex == 3)
		{
			CutscenePanel.Display("xml/cutscenes/cluebook_intro_2", delegate
			{
                // no on complete logic
            }, false, false, 0f, false);
        }
		
		// position clue thumbnails
		CluebookLayout clueBookLayout = FindObjectOfType<CluebookLayout>();
				
		m_streamedAssets = new List<string>();
		
		// get undiscovered clues
		List<Clue> undiscoveredClues = CluebookManager.Instance.GetCurrentClues();
		
		int numClues = undiscoveredClues.Count;
		for(int i = 0; i < numClues; i++)
		{
			Clue clue = undiscoveredClues[i];
			
			if(!HiddenObjectDefinition.Definitions.ContainsKey(clue.Id))
			{
				Debug.LogError("Could not find Hidden Object Definition for: " + clue.Id);
				// A missing definition ends setup at once: clues before it keep their objects, but
				// the count, the subscription, the header and the music fade are not set.
				return;
			}
			
			HiddenObjectDefinition hiddenObjectDefinition = HiddenObjectDefinition.Definitions[clue.Id];
			
			GameImage clueImage = GameImage.CreateImage(hiddenObjectDefinition.Filename + "-full");
			clueImage.transform.SetParent(m_clueSlotParent);
			clueImage.transform.localScale = Vector3.one;
			
			Transform clueTransform = clueBookLayout.GetClueTransformFromAllLayoutPages(clue.Id);
			
			// With a layout slot, the image copies that slot's world position, rotation and scale.
			// Without one, it is centred in the slot parent and capped at m_maxClueSize.
			if(clueTransform != null)
			{
				// clue layout is fixed width
				clueImage.transform.position = clueTransform.position;
				clueImage.transform.rotation = clueTransform.rotation;
				clueImage.transform.localScale = clueTransform.localScale;
				
				clueImage.Image.material = m_undiscoveredMaterial;
			}
			else
			{
				clueImage.transform.localPosition = Vector3.zero;
				
				clueImage.Image.rectTransform.SetMaxSize(m_maxClueSize);
				clueImage.Image.material = m_undiscoveredMaterial;
			}
				
			// Both the full image and the thumbnail are recorded, so OnDisable can unload them.
			m_streamedAssets.Add(hiddenObjectDefinition.Filename);
			m_streamedAssets.Add(hiddenObjectDefinition.Thumbnail);
				
			// The button is built from the image's final position, rotation and scale, so it sits
			// exactly over the image.
			ClueButton clueButton = ClueButton.CreateButton(clue.Id, m_maxThumbSize, m_maxClueSize, clueImage.transform.localPosition, m_clueButtonParent, m_clueSlotParent);
			clueButton.transform.rotation = clueImage.transform.rotation;
			clueButton.DragScale = clueImage.transform.localScale;
		}
		
		// This is set after the loop. With zero clues no completion can reach zero, so the recap
		// then ends only through Skip.
		m_numCluesRemaining = numClues;
		
		ClueButton.OnClueButtonCompleted += HandleOnClueButtonCompleted;

        m_pageText.text = ChapterManager.Instance.GetChapterAtIndex(ChapterManager.Instance.SelectedChapterIndex).GetPageAtIndex(ChapterManager.Instance.SelectedPageIndex).Header;

        GoogleAnalyticsV4.instance.LogScreen("ClueBook Recap Screen");

		// The current track is remembered, so OnDisable restores the volume only if that same
		// music is still playing.
		m_musicTrack = AudioManager.Instance.MusicTrackClipName;
		
		AudioManager.Instance.FadeMusicTo(0.35f, 1.0f);
	}

    private void OnSkipButtonClicked()
    {
        m_clueBookPopupQueue.ClearQueue();
        Complete();
    }

	private void HandleOnClueButtonCompleted(ClueButton clueButton)
	{
		m_numCluesRemaining--;
		
		// done? check to see if a new suspect came in
		if(m_numCluesRemaining == 0)
		{
			Invoke("SwitchClueBooks", 0.1f);
		}
	}
	
	private void SwitchClueBooks()
	{
        // if queue is busy, wait for all popups to close
        if (m_clueBookPopupQueue.IsBusy)
        {
            Invoke("SwitchClueBooks", 0.1f);
            return;
        }

		// The clue book opened next receives Complete, so the Display callback runs only after it
		// finishes.
		PanelManager.Instance.RemovePanel(gameObject);
		
		if(ChapterManager.Instance.IsSuspectRevealedAtCurrentChapterAndPage())
		{
            Debug.Log("Show New Suspect");
            CluebookPanel.ShowNewSuspect(Complete);
        }
        else
		{
            CluebookPanel.ShowCluesAtCurrentChapterAndPage(Complete);
		}
	}
	
	private void Complete()
	{
        // Complete also polls, every 0.5 s, until popups have closed; Skip clears the queue before
        // calling it.
        if(m_clueBookPopupQueue.IsBusy)
        {
            Invoke("Complete", 0.5f);
            return;
        }
        
		// stop vo only when recap is relevant
		VoManager.Instance.StopAllVo();
		
		PanelManager.Instance.RemovePanel(gameObject);
		
		if(m_onComplete != null)
		{
			m_onComplete();
		}

		// update charm info
		List<Clue> clues = CluebookManager.Instance.GetClues();
		int totalClues = clues.Count;
		List<Clue> foundClues = CluebookManager.Instance.GetFoundClues();
		int discoveredClues = foundClues.Count;
		// Fraction of all clues found: 6 of 12 gives 0.5 and sets TRACKER, and 12 of 12 also sets
		// SUPER_DETECTIVE. With no clues, 0/0 is NaN and neither charm is set.
		float percentToFullClueBook = (float)discoveredClues / (float)totalClues;
		if(percentToFullClueBook >= 0.5f)
		{
			CharmManager.Instance.SetCharmValue("TRACKER", 1.0f);
		}
		if(percentToFullClueBook >= 1.0f)
		{
			CharmManager.Instance.SetCharmValue("SUPER_DETECTIVE", 1.0f);
		}
	}
	
	private void OnDisable()
	{
		m_clueSlotParent.DestroyAllChildrenImmediate();
		m_clueButtonParent.DestroyAllChildrenImmediate();
		
		ClueButton.OnClueButtonCompleted -= HandleOnClueButtonCompleted;
		
		// Cancels any pending SwitchClueBooks or Complete polling.
		CancelInvoke();

		int numStreamedAssets = m_streamedAssets.Count;
		for(int i = 0; i < numStreamedAssets; i++)
		{
			AssetManager.UnloadAsset(m_streamedAssets[i]);
		}
		m_streamedAssets.Clear();
		
		if(m_musicTrack == AudioManager.Instance.MusicTrackClipName)
		{
			AudioManager.Instance.FadeMusicTo(AudioManager.Instance.DefaultMusicVolume, 1.0f);
		}
	}
}
