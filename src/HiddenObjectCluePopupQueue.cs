/*
 * Shows a character popup with voice-over and dialogue when a hidden object with a clue is found.
 * OnHiddenObjectFound drops whatever is showing, stops voice-over and enqueues the new clue, so at
 * most one entry waits. AdvanceQueue builds the popup below the screen and tweens it up.
 * OnCluePopupTweenInComplete then waits for the voice-over and tweens it down, and that tween's
 * handler destroys the popup, dequeues and advances. m_tween holds the current tween so a new find
 * or a disable can stop it.
 */
using System.Collections.Generic;
using UnityEngine;
using Prime31.ZestKit;

public class HiddenObjectCluePopupQueue : MonoBehaviour
{	
	private struct CluePopup
	{
		public string m_characterName;
		public string m_dialogueStringId;
		public string m_vo;
	}
	
	private Queue<CluePopup> m_cluePopupQueue;
	
	// True if popups or dialogue currently showing
	public bool IsBusy
	{
		// Stays true from enqueue until the slide-out finishes and dequeues.
		get { return m_cluePopupQueue.Count > 0; }
	}
	
	private ITween<Vector3> m_tween;
	
	void Awake()
	{
		m_cluePopupQueue = new Queue<CluePopup>();
	}
	
	void OnEnable()
	{
		HiddenObject.FoundEvent += OnHiddenObjectFound;
	}
	
	void OnDisable()
	{
		if (m_tween != null)
		{
			m_tween.stop();
			m_tween = null;
		}
		
		m_cluePopupQueue.Clear();
		transform.DestroyAllChildren();
		
		HiddenObject.FoundEvent -= OnHiddenObjectFound;
	}
	
	private void OnHiddenObjectFound(HiddenObject hiddenObject)
	{
		Clue clue = CluebookManager.Instance.GetClueForId(hiddenObject.ID);
		if (clue == null)
		{
			return;
		}
		
		while (m_cluePopupQueue.Count > 0)
		{
			if (m_tween != null)
			{
				m_tween.stop();
				transform.DestroyAllChildrenImmediate();
			}
			m_tween = null;
			VoManager.Instance.StopAllVo();
			m_cluePopupQueue.Dequeue();
		}
		
		CluePopup cluePopup = new CluePopup();
		cluePopup.m_characterName = clue.Character;
		cluePopup.m_dialogueStringId = clue.StringId;
		cluePopup.m_vo = clue.Vo;
		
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
		
		// Play Sound
		CluePopup cluePopup = m_cluePopupQueue.Peek();
		// An empty vo string queues no voice-over.
		if (cluePopup.m_vo != string.Empty)
		{
			VoManager.Instance.QueueVo(cluePopup.m_vo, 0.0f);
		}
		
		// Create popup container
		GameObject popupTransformGO = new GameObject("Popup");
		popupTransformGO.transform.SetParent(transform);
		popupTransformGO.transform.localPosition = Vector3.zero;
		popupTransformGO.transform.localScale = Vector3.one;
		
		RectTransform popupTransform = popupTransformGO.AddComponent<RectTransform>();
		
		// Create character art
		Character.CharacterName characterName = (Character.CharacterName)System.Enum.Parse(typeof(Character.CharacterName), cluePopup.m_characterName);
		// The art is the character's current chapter outfit, doubled in size with pivot (0.7,
		// 0.35); an unknown character name throws in the parse above.
		GameImage gameImage = GameImage.CreateImage(CharacterManager.Instance.Characters[characterName].CurrentChapterOutfitName);
		gameImage.transform.SetParent(popupTransform);
		gameImage.transform.localScale = Vector3.one * 2.0f;
		gameImage.Image.rectTransform.pivot = new Vector2(0.7f, 0.35f);
		gameImage.transform.localPosition = Vector3.zero;
		
		// Only Alexa is shifted 87 units left and scaled 1.4 instead of 2.
		if (characterName == Character.CharacterName.Alexa)
		{
			gameImage.transform.localPosition = new Vector3(-87.0f, 0.0f, 0.0f);
			gameImage.transform.localScale = Vector3.one * 1.4f;
		}
		
		// Starts the container one image height below its rest point; e.g. an image with
		// sizeDelta.y 900 starts at y = -900, and both tweens move between there and zero.
		popupTransform.localPosition = new Vector3(0.0f, -gameImage.Image.rectTransform.sizeDelta.y, 0.0f);
		
		// Create dialogue
		GameObject dialoguePrefab = (GameObject)Resources.Load("StoryDialogue");
		GameObject dialogue = (GameObject)Object.Instantiate(dialoguePrefab, Vector3.zero, Quaternion.identity);
		dialogue.transform.SetParent(popupTransform);
		dialogue.transform.localScale = Vector3.one;
		
		StoryDialogue storyDialogue = dialogue.GetComponent<StoryDialogue>();
		storyDialogue.SpeakerText.text = CharacterManager.Instance.Characters[characterName].LocalizedName.ReplaceGameValuesInString();
		storyDialogue.DialogueText.text = Strings.Get(cluePopup.m_dialogueStringId).ReplaceGameValuesInString();
		
		storyDialogue.AdjustTextBackground(150.0f);
		
		dialogue.transform.localPosition = Vector3.zero;
		(dialogue.transform as RectTransform).anchoredPosition3D = new Vector3(-583, 574, 0);
		
		// Tween up out of the bottom
		m_tween = popupTransform.ZKanchoredPosition3DTo(Vector3.zero, 0.5f)
			.setEaseType(EaseType.BackOut)
				.setCompletionHandler((tw) => { OnCluePopupTweenInComplete(popupTransform, gameImage); });
		// BackOut easing overshoots the rest point slightly before settling.
		m_tween.start();
	}
	
	private void OnCluePopupTweenInComplete(RectTransform rectTransform, GameImage gameImage)
	{
		// Wait for Vo to complete
		float voLength = VoManager.Instance.GetVoLength(m_cluePopupQueue.Peek().m_vo);
		// A length of -1 is replaced by 3 seconds; otherwise, e.g. a 4.2-second clip keeps the
		// popup up 4.2 seconds before the 0.5-second slide-out.
		if (voLength == -1)
		{
			voLength = 3.0f;
		}
		
		// Tween off screen below
		m_tween = rectTransform.ZKanchoredPosition3DTo(new Vector3(0, -gameImage.Image.rectTransform.sizeDelta.y, 0), 0.5f)
							   .setEaseType(EaseType.QuadOut)
						       .setDelay(voLength)
						       .setCompletionHandler((tw) =>
						       	{
							   		// Removes the popup, then dequeues the shown entry; with
							   		// nothing queued behind it, AdvanceQueue returns at once.
							   		transform.DestroyAllChildrenImmediate();
									m_cluePopupQueue.Dequeue();
									
									AdvanceQueue();});
		m_tween.start();
	}
}
