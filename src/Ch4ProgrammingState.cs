/*
 * Runs a floor-piano puzzle of eight keys, each with a blockout image that starts shown.
 * Activating a cell in columns 6 to 13 toggles the matching key's blockout after a 0.85 s delay,
 * and success is checked after every toggle. The intro pans to the keys, plays the target pattern
 * by hiding those blockouts with their notes, shows them all again, then points at the Activate
 * button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using Prime31.ZestKit;

public class Ch4ProgrammingState : ProgrammingState
{
	/// <summary>
	/// All four per-key arrays are indexed by key 0 to 7 and must stay length 8 to match the loops.
	/// </summary>
	private bool[] m_successPattern = new[] {true, false, true, true, false, true, false, true};
	private float[] m_keyXValues = new[] {770f, 891f, 1017f, 1138f, 1255f, 1391f, 1518f, 1635f};
	private string[] m_keySounds = new[]
	{
		"sfx_floor_piano_g",
		"sfx_floor_piano_a",
		"sfx_floor_piano_b",
		"sfx_floor_piano_c",
		"sfx_floor_piano_d",
		"sfx_floor_piano_e",
		"sfx_floor_piano_f",
		"sfx_floor_piano_g_2"
	};
	private float m_keyVolume = 0.75f;

	private GameObject[] m_keyHighlights = new GameObject[8];

	public Ch4ProgrammingState(ProgrammingPanel programmingPanel) : base(programmingPanel)
	{
		for(int i = 0; i < 8; i++)
		{
			m_keyHighlights[i] =  m_programmingPanel.CreateGameImage("lvl4LightBlockout" + i, new Vector2(m_keyXValues[i], 101f), "Background").gameObject;
			m_keyHighlights[i].SetActive(true);

			// Only keys in the pattern get a marker image, placed 17 to the right of the key's x
			// at y 208.
			if(m_successPattern[i])
			{
				m_programmingPanel.CreateGameImage("ppActivate", new Vector2(m_keyXValues[i] + 17f, 208f), "Background");
			}
		}

	}

	public override bool OnCellActivated(Cell cell)
	{
		Debug.Log(cell.Position.x + ", " + cell.Position.y);
		var processed = false;

		if(cell.Position.x >= 0 + 6 && cell.Position.x <= 7 + 6)
		{
			// Column 6 maps to key 0 and column 13 to key 7; for example, column 9 toggles key 3.
			// Other columns are left unprocessed.
			var keyIndex = cell.Position.x - 6;

			m_programmingPanel.StartCoroutine(TriggerPianoKey(keyIndex, 0.85f));
			processed = true;
		}

		return processed;
	}

	private IEnumerator TriggerPianoKey(int keyIndex, float delay)
	{
		yield return new WaitForSeconds(delay);

		m_keyHighlights[keyIndex].SetActive(!m_keyHighlights[keyIndex].gameObject.activeSelf);

		// The note sounds only when the toggle hides the blockout.
		if(!m_keyHighlights[keyIndex].gameObject.activeSelf)
		{
			AudioManager.Instance.PlaySfx(m_keySounds[keyIndex], m_keyVolume);
		}

		var success = true;
		for(int i = 0; i < 8; i++)
		{
			// Success needs every blockout's active state to be the opposite of its pattern entry.
			// With this pattern, keys 0, 2, 3, 5 and 7 must be hidden and keys 1, 4 and 6 shown.
			if(m_keyHighlights[i].activeSelf == m_successPattern[i])
			{
				success = false;
			}
		}

		if(success)
		{
			m_programmingPanel.TriggerSuccess();
		}
	}

	public override void PlayIntroduction (Action onComplete)
	{
		base.PlayIntroduction (onComplete);

		m_programmingPanel.FocusCameraOnGridCell(new IntVector2(9, 0), 2f, 0f, EaseType.QuadInOut, OnTweenToPianoKeysComplete);
	}

	private void OnTweenToPianoKeysComplete(ITween<Vector2> tween)
	{
		m_programmingPanel.StartCoroutine(ShowPianoKeyHighlights());
	}

	private IEnumerator ShowPianoKeyHighlights()
	{
		yield return new WaitForSeconds(1f);

		var length = m_keyHighlights.Length;
		for(int i = 0; i < length; i++)
		{
			yield return new WaitForSeconds(0.5f);
			m_keyHighlights[i].gameObject.SetActive(!m_successPattern[i]);

			if(m_successPattern[i])
			{
				AudioManager.Instance.PlaySfx(m_keySounds[i], m_keyVolume);
			}
		}

		yield return new WaitForSeconds(1f);

		for(int i = 0; i < length; i++)
		{
			m_keyHighlights[i].gameObject.SetActive(true);
		}

		yield return new WaitForSeconds(0.5f);

		var characterPopup = CharacterPopup.CreatePopup(m_programmingPanel.PopupTransform, Character.CharacterName.Nancy, "PUPPY_PROGRAMMING_NANCY_PIANO_KEYS", "nd_ch46_pp_001");
		m_programmingPanel.ShowFingerAtCommandButton(Command.Activate);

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
