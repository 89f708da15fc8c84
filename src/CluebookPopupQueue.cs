/*
 * Shows a character dialogue popup for a clue when a clue button completes or when ShowClue is
 * called directly. Each new clue skips the current popup, stops voice-over and empties the queue
 * before it is enqueued, so at most one entry waits. AdvanceQueue builds a CharacterPopup for the
 * head entry, and HandleOnPopupComplete dequeues that entry. Disabling skips the popup, clears the
 * queue, destroys child objects and unsubscribes.
 */
using System.Collections.Generic;
using UnityEngine;
using Prime31.ZestKit;

public class CluebookPopupQueue : MonoBehaviour
{
	
	private struct CluePopup
	{
		public string m_characterName;
		public string m_dialogueStringId;
		public string m_vo;
		public MonoBehaviour m_invokedMonobehaviour;
	}
	
	private Queue<CluePopup> m_cluePopupQueue;
	
	// True if popups or dialogue currently showing
	public bool IsBusy
	{
		get { return m_cluePopupQueue.Count > 0; }
	}
	
	private CharacterPopup m_characterPopup;
	
	void Awake()
	{
		m_cluePopupQueue = new Queue<CluePopup>();
	}
	
	void OnEnable()
	{
		ClueButton.OnClueButtonCompleted += OnClueButtonCompleted;
	}
	
	void OnDisable()
	{
		if (m_characterPopup != null)
		{
			m_characterPopup.Skip();
			m_characterPopup = null;
		}
		
		m_cluePopupQueue.Clear();
		transform.DestroyAllChildren();
		
		ClueButton.OnClueButtonCompleted -= OnClueButtonCompleted;
	}
	
	private void OnClueButtonCompleted(ClueButton clueButton)
	{
		Clue clue = CluebookManager.Instance.GetClueForId(clueButton.Id);
		// Ids with no clue are ignored, so completing such a button shows nothing.
		if (clue == null)
		{
			return;
		}
		
		ShowClue(clue, clueButton);
	}
	
	public void ClearQueue()
	{
		while (m_cluePopupQueue.Count > 0)
		{
			if (m_characterPopup != null)
			{
				m_characterPopup.Skip();
				transform.DestroyAllChildrenImmediate();
			}
			m_characterPopup = null;
			VoManager.Instance.StopAllVo();
			m_cluePopupQueue.Dequeue();
		}
	}
	
	public void ShowClue(Clue clue, MonoBehaviour monoBehaviour)
	{
		ClearQueue();
		
		CluePopup cluePopup = new CluePopup();
		cluePopup.m_characterName = clue.Character;
		cluePopup.m_dialogueStringId = clue.StringId;
		cluePopup.m_vo = clue.Vo;
		cluePopup.m_invokedMonobehaviour = monoBehaviour;
		
		m_cluePopupQueue.Enqueue(cluePopup);
		
		// Only in queue, start content delivery
		if (m_cluePopupQueue.Count == 1)
		{
			AdvanceQueue();
		}
	}
	
	private void AdvanceQueue()
	{
		// Complete - bail out
		if (m_cluePopupQueue.Count == 0)
		{
			return;
		}
		
		// Peek at the queue
		CluePopup cluePopup = m_cluePopupQueue.Peek();
		
		// Calculate popup direction based on location of invoking button
		int popupDirection = 1;
		// The invoker must carry a RectTransform. A button at x = -120 opens with direction 1, and
		// one at x = 40 opens with -1.
		RectTransform rt = cluePopup.m_invokedMonobehaviour.gameObject.GetComponent<RectTransform>();
		if (rt.anchoredPosition.x <= 0.0f)
		{
			popupDirection = 1;
		}
		else
		{
			popupDirection = -1;
		}
		
		// Create the popups
		Character.CharacterName characterName = (Character.CharacterName)System.Enum.Parse(typeof(Character.CharacterName), cluePopup.m_characterName);
		// The character name must match a CharacterName member exactly, or the parse above throws.
		// The completion handler is attached after creation, and it dequeues the shown entry
		// before trying the next.
		m_characterPopup = CharacterPopup.CreatePopup(
			transform,
			characterName,
			cluePopup.m_dialogueStringId,
			cluePopup.m_vo,
			popupDirection);
		m_characterPopup.OnPopupComplete += HandleOnPopupComplete;
	}
	
	void HandleOnPopupComplete()
	{
		m_cluePopupQueue.Dequeue();
		AdvanceQueue();
	}
}
