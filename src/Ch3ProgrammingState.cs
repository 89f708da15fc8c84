/*
 * Plays this chapter's intro. It pans the camera to cell (13,0) over 1.5 s, waits 1 s, and shows a
 * pointing finger with a character popup; once the popup starts leaving, it removes the finger and
 * pans back to (0,0) over 2 s. Only after that return pan does the stored intro callback run,
 * once, and then it is cleared.
 */
using System;
using UnityEngine;
using System.Collections;
using GARVETEC;
using Prime31.ZestKit;

public class Ch3ProgrammingState : ProgrammingState
{
	public Ch3ProgrammingState(ProgrammingPanel programmingPanel) : base(programmingPanel)
	{

	}

	public override void PlayIntroduction (Action onComplete)
	{
		base.PlayIntroduction (onComplete);
		m_programmingPanel.FocusCameraOnGridCell(new IntVector2(13, 0), 1.5f, 0f, EaseType.QuadInOut, OnTweenToBoxesComplete);
	}

	private void OnTweenToBoxesComplete(ITween<Vector2> tween)
	{
		m_programmingPanel.StartCoroutine(ShowBoxesTutorial());
	}

	private IEnumerator ShowBoxesTutorial()
	{
		yield return new WaitForSeconds(1f);
		var finger = SpawnAnchoredFinger(new Vector2(1517f, 190f));

		var characterPopup = CharacterPopup.CreatePopup(m_programmingPanel.PopupTransform, Character.CharacterName.Nancy, "PUPPY_PROGRAMMING_KICK_BOXES");

		while(!characterPopup.IsMovingOffScreen)
		{
			yield return new WaitForEndOfFrame();
		}

		GameObject.DestroyImmediate(finger);

		m_programmingPanel.FocusCameraOnGridCell(new IntVector2(0, 0), 2f, 0f, EaseType.QuadInOut, OnTweenToStartComplete);
	}

	private void OnTweenToStartComplete(ITween<Vector2> tween)
	{
		m_introductionOnComplete();
		m_introductionOnComplete = null;
	}
}
