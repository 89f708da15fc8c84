/*
 * Plays the push tutorial intro. After 1 s a character popup appears while a finger points at the
 * Push command button; once the popup starts leaving, the finger is hidden and the camera pans to
 * cell (0,0) over 2 s. Then the stored intro callback runs once and is cleared.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using GARVETEC;
using Prime31.ZestKit;

public class Ch5ProgrammingState : ProgrammingState 
{
	public Ch5ProgrammingState(ProgrammingPanel programmingPanel) : base(programmingPanel)
	{
		for(int x = 0; x < programmingPanel.CellGrid.GetLength(1); x++)
		{
			if(programmingPanel.CellGrid[0, x].CellType == CellType.Pushable)
			{

			}
		}
	}

	/// <summary>
	/// Reports every cell activation as unprocessed, so this state handles none itself.
	/// </summary>
	public override bool OnCellActivated(Cell cell)
	{
		return false;

	}

	public override void PlayIntroduction (Action onComplete)
	{
		base.PlayIntroduction (onComplete);

		m_programmingPanel.StartCoroutine(ShowPushTutorial());
	}

	private IEnumerator ShowPushTutorial()
	{
		yield return new WaitForSeconds(1f);

		var characterPopup = CharacterPopup.CreatePopup(m_programmingPanel.PopupTransform, Character.CharacterName.Nancy, "PUPPY_PROGRAMMING_PUSH_WAGON", "nd_ch56_pp_001", -1);
		
		m_programmingPanel.ShowFingerAtCommandButton(Command.Push);
		
		while(!characterPopup.IsMovingOffScreen)
		{
			yield return new WaitForEndOfFrame();
		}
		
		m_programmingPanel.HideFinger();
		m_programmingPanel.FocusCameraOnGridCell(new IntVector2(0, 0), 2f, 0f, EaseType.QuadInOut, OnTweenToStartComplete);
	}

	private void OnTweenToStartComplete(ITween<Vector2> tween)
	{
		m_introductionOnComplete();
		m_introductionOnComplete = null;
	}
}
