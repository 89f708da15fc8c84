/*
 * Runs the first hidden-object tutorial. Enabling subscribes to the panel's ready event and to
 * popup skips. When the panel is ready on chapter index 0, page index 1, it starts the
 * ActionTimeline on this GameObject, locks every hidden object, shows the finger and disables the
 * hint button. Its public steps open the popup, move the finger to one object and wait for that
 * object to be found. Finding it or skipping the popup unlocks all objects and re-enables hints.
 * Disabling undoes the subscriptions, the popup, the timeline and the controller.
 */
using UnityEngine;
using System.Collections.Generic;

public class FirstTutorial : MonoBehaviour
{
	[SerializeField] private HiddenObjectPanel	m_hiddenObjectPanel;

	private ActionTimeline m_actionTimeline;
	private HiddenObject m_firstObject;
	private CharacterPopup m_characterPopup;

	private void Awake()
	{
	}

	private void Start()
	{
	}
	
	private void OnEnable()
	{
		HiddenObjectPanel.ReadyEvent += OnHiddenObjectPanelReady;
		CharacterPopup.OnPopupSkipped += OnPopupSkipped;
	}

	private void OnDisable()
	{
		HiddenObjectPanel.ReadyEvent -= OnHiddenObjectPanelReady;
		CharacterPopup.OnPopupSkipped -= OnPopupSkipped;
		HiddenObject.Found -= OnHiddenObjectFound;
		
		if (m_characterPopup != null)
		{
			Destroy(m_characterPopup.gameObject);
			m_characterPopup = null;
		}
		
		if (m_actionTimeline != null)
		{
			m_actionTimeline.Stop();
		}

		TutorialController.Instance.Stop();
	}

	private void OnPopupSkipped(CharacterPopup popup)
	{
		if (popup == m_characterPopup)
		{
			// Reuses the teardown: it unsubscribes, destroys the popup, and stops the timeline and
			// the controller, while the component itself stays enabled.
			this.OnDisable();
			if (m_firstObject != null)
			{
				m_firstObject.Clickable = true;
			}
			// The reset path never reads its argument, so null is enough here.
			OnHiddenObjectFound(null);
		}
	}

	private void OnHiddenObjectPanelReady()
	{
		// Any other page or chapter returns early and leaves the timeline unstarted.
		if (ChapterManager.Instance.SelectedPageIndex != 1 || ChapterManager.Instance.SelectedChapterIndex != 0)
		{
			return;
		}
		m_actionTimeline = this.gameObject.GetComponent<ActionTimeline>();
		m_actionTimeline.Begin();
		TutorialController.Instance.Setup(m_hiddenObjectPanel);

		List<HiddenObject> list = HiddenObjectPanel.Instance.HiddenObjects;
		int size = list.Count;
		for (int i = 0; i < size; ++i)
		{
			HiddenObject hiddenObject = list[i];
			hiddenObject.Clickable = false;
		}

		TutorialController.Instance.ShowFinger(m_hiddenObjectPanel.MainTransform, 0f, 0f);
		HiddenObjectPanel.Instance.HintButtonDisabled = true;
	}
	
	public void TutorialStart()
	{
		m_hiddenObjectPanel.Paused = true;
		
		m_characterPopup = CharacterPopup.CreatePopup(HiddenObjectPanel.Instance.PopupTransform, Character.CharacterName.Nancy, "HOGTUT01", "nd_hog_01", 1);
	}
	
	// Move the finger to the first hidden object
	public void MoveFingerToFirstObject()
	{
		// Find the first object
		List<HiddenObject> list = m_hiddenObjectPanel.HiddenObjects;
		for (int i = 0; i < list.Count; i++)
		{
			// There is no break, so if two objects share this id the later one is kept. The
			// fallback below needs a non-empty list.
			if (list[i].ID == "level-1-gym-clues-haygrainpile")
			{
				m_firstObject = list[i];
			}
		}
		
		if (m_firstObject == null)
		{
			Debug.LogWarning("Desired tutorial hidden object was not found, so picking a random one.  Is this what we want?");
			m_firstObject = list[0];
		}

		TutorialController.Instance.SendFingerToTransform( (RectTransform) m_firstObject.transform );
		
		RectTransform rt = (RectTransform) m_firstObject.transform;
		// PanToPosition negates and clamps these coordinates and pans over 2 seconds.
		TutorialController.Instance.PanToPosition(rt.localPosition.x, rt.localPosition.y, 2);
	}
	
	// Set the wait for user click
	public void WaitForUserClick()
	{
		m_firstObject.Clickable = true;
		m_firstObject.PlayHintPulse();
		// The handler removes itself first, so it runs once per subscription.
		HiddenObject.Found += OnHiddenObjectFound;
	}
	
	// Callback
	private void OnHiddenObjectFound(HiddenObject hiddenObject)
	{
		HiddenObject.Found -= OnHiddenObjectFound;

		HideFinger();
		
		// Reset hidden objects
		List<HiddenObject> list = HiddenObjectPanel.Instance.HiddenObjects;
		int size = list.Count;
		for (int i = 0; i < size; ++i)
		{
			HiddenObject ho = list[i];
			ho.Clickable = true;
		}
		
		HiddenObjectPanel.Instance.HintButtonDisabled = false;
	}

	// Called by Action timeline
	public void HideFinger()
	{
		Debug.Log("HideFinger()");
		TutorialController.Instance.HideFinger();
		// Undoes the pause set in TutorialStart.
		m_hiddenObjectPanel.Paused = false;
	}

	private void Update()
	{
	}
}
