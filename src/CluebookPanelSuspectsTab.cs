/*
 * Shows revealed suspects one at a time, with a numbered name header and two images. Each enable
 * reloads the revealed list from CluebookManager. A suspect passed to
 * ShowNewSuspectAnimationForSuspect before that becomes the opening page and gets the new-suspect
 * animation and sound; otherwise the first suspect is shown. Disabling hides the container and
 * clears the pending suspect, so the animation plays only on the next enable.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using UnityEngine.UI;

public class CluebookPanelSuspectsTab : MonoBehaviour
{
	[SerializeField]
	private Text m_suspectNameText;
	
	[SerializeField]
	private Transform[] m_suspectImageTransforms;
	
	[SerializeField]
	private Button m_nextButton;
	
	[SerializeField]
	private Button m_previousButton;
	
	[SerializeField]
	private GameObject m_newSuspectContainer;
		
	private CluebookSuspect m_newSuspect;
	
	private int m_currentSuspectIndex;
	private List<CluebookSuspect> m_suspects;
	
	/// <summary>
	/// This only stores the suspect; OnEnable acts on it, so call this before the tab is enabled.
	/// </summary>
	public void ShowNewSuspectAnimationForSuspect(CluebookSuspect suspect)
	{
		m_newSuspect = suspect;
	}
	
	private void Awake()
	{
		m_nextButton.onClick.AddListener(OnNextButtonClicked);
		m_previousButton.onClick.AddListener(OnPreviousButtonClicked);
	}

	private void OnEnable()
	{
		m_suspects = CluebookManager.Instance.GetRevealedSuspects();
		
		if(m_newSuspect != null)
		{
			m_currentSuspectIndex = m_suspects.IndexOf(m_newSuspect);
			
			m_newSuspectContainer.gameObject.SetActive(true);
			
			Animation animation = m_newSuspectContainer.GetComponentInChildren<Animation>();
			animation.Play();
			
			AudioManager.Instance.PlaySfx("sfx_new_suspect", 1.0f);
		}
		else
		{
			m_newSuspectContainer.gameObject.SetActive(false);
			m_currentSuspectIndex = 0; 
		}
		
		UpdateDisplay();
	}
	
	private void OnDisable()
	{
		m_newSuspectContainer.gameObject.SetActive(false);
		m_newSuspect = null;
	}
	
	private void UpdateDisplay()
	{		
		// With no revealed suspects, the text, images and buttons from the last display are left
		// unchanged.
		if(m_suspects.Count == 0)
		{
			return;
		}
		
		CluebookSuspect suspect = m_suspects[m_currentSuspectIndex];
		
		// %N is the one-based position and %M the name; e.g. index 2 gives %N = 3.
		m_suspectNameText.text = Strings.Get("CLUEBOOK_SUSPECTS_HEADER").Replace("%N", (m_currentSuspectIndex + 1).ToString()).Replace("%M", suspect.Name);
		
		m_suspectImageTransforms[0].DestroyAllChildrenImmediate();
		SpawnImage(suspect.ImageId, m_suspectImageTransforms[0]);
		
		m_suspectImageTransforms[1].DestroyAllChildrenImmediate();
		SpawnImage(suspect.ImageId2, m_suspectImageTransforms[1]);
		
		// Next is hidden on the last suspect and Previous on the first, so clicks cannot step past
		// either end; with one suspect both are hidden.
		m_nextButton.gameObject.SetActive(m_currentSuspectIndex != (m_suspects.Count - 1));
		m_previousButton.gameObject.SetActive(m_currentSuspectIndex != 0);
	}
	
	private void SpawnImage(string imageId, Transform parent)
	{
		GameImage suspectImage = GameImage.CreateImage(imageId);
		suspectImage.Transform.SetParent(parent);
		suspectImage.Transform.localPosition = Vector3.zero;
		suspectImage.Transform.localScale = Vector3.one;
	}
	
	private void OnNextButtonClicked()
	{
		if(!isActiveAndEnabled)
		{
			return;
		}
		
		m_currentSuspectIndex++;
		
		UpdateDisplay();
	}
	
	private void OnPreviousButtonClicked()
	{
		if(!isActiveAndEnabled)
		{
			return;
		}
		
		m_currentSuspectIndex--;
		
		UpdateDisplay();
	}
}
