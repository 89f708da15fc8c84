/*
 * Walks the player through the lesson as a chain driven by ProgrammingPanel's static events. Each
 * handler unsubscribes itself and subscribes to the next event, so the steps can only happen in
 * order: add commands, tap the puppy, wait for it to stop, empty the program. The final step has
 * no event; Update polls the command list until it is empty and then finishes. OnDisable drops
 * every subscription, wherever the chain stands.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The first programming lesson (chapter 1, page 6): Nancy and the finger show how to add Move
/// until the puppy can reach the cell tagged "moveTarget", how to run the program by tapping the
/// puppy, and how the trash clears it. Then the level's own commands are introduced.
/// </summary>
public class ProgrammingTutorial : MonoBehaviour
{
	#region Public Properties
	public static event Action TutorialFinishEvent;

	public static ProgrammingTutorial Instance
	{
		get { return s_instance; }
	}
	#endregion

	#region Private Vars
	private const string MoveTargetId = "moveTarget";

	private static ProgrammingTutorial s_instance;

	private ProgrammingPanel m_programmingPanel;
	private CharacterPopup m_characterPopup;
	private int m_movesNeeded;
	private bool m_waitingForTrash;
	#endregion

	#region Unity Methods
	private void Awake()
	{
		s_instance = this;
		m_programmingPanel = GetComponentInParent<ProgrammingPanel>();
	}

	private void OnDisable()
	{
		Unsubscribe();
		// Cleared so a tutorial that is enabled again does not finish just because the list is
		// empty.
		m_waitingForTrash = false;
	}

	/// <summary>
	/// The last step waits for the player to empty the program with the trash.
	/// </summary>
	private void Update()
	{
		if (m_waitingForTrash && m_programmingPanel.CommandList.Count == 0)
		{
			// Cleared before Finish so Finish runs only once.
			m_waitingForTrash = false;
			Finish();
		}
	}
	#endregion

	#region Public Methods
	public void StartTutorial()
	{
		foreach (Cell cell in m_programmingPanel.CellGrid)
		{
			if (cell.TutorialID == MoveTargetId)
			{
				// The last tagged cell in grid order wins. With the target at x 5 and the puppy at
				// x 2, three Moves are needed. Without a tagged cell the value stays as it was, 0
				// on a first start, and the first added command completes the step.
				m_movesNeeded = cell.Position.x - m_programmingPanel.Puppy.GridPosition.x;
			}
		}
		m_programmingPanel.RunPuppyAllowed = false;
		m_programmingPanel.CommandsAllowed = new List<Command> { Command.Move };
		m_characterPopup = CharacterPopup.CreatePopup(m_programmingPanel.PopupTransform, Character.CharacterName.Nancy, "PROGRAMMING_TUTORIAL_1", "nd_ch16_pp_01", 1);
		m_characterPopup.MuteMoveOutDelay = true;
		m_programmingPanel.ShowFingerAtCommandButton(Command.Move);
		ProgrammingPanel.AddCommandEvent += OnAddCommand;
	}
	#endregion

	#region Private Methods
	private void OnAddCommand(Command command)
	{
		// With three needed, Nancy repeats the prompt until the list holds three commands.
		if (m_programmingPanel.CommandList.Count < m_movesNeeded)
		{
			m_characterPopup.SayLine("PROGRAMMING_TUTORIAL_2", "nd_ch16_pp_02");
			return;
		}
		ProgrammingPanel.AddCommandEvent -= OnAddCommand;
		m_programmingPanel.CommandsAllowed = new List<Command>();
		m_programmingPanel.ProgramModificationAllowed = false;
		m_programmingPanel.RunPuppyAllowed = true;
		m_characterPopup.SayLine("PROGRAMMING_TUTORIAL_3", "nd_ch16_pp_03");
		m_programmingPanel.ShowFingerAtPuppy();
		ProgrammingPanel.PlayClickEvent += OnPlayClick;
	}

	private void OnPlayClick()
	{
		ProgrammingPanel.PlayClickEvent -= OnPlayClick;
		m_programmingPanel.HideFinger();
		ProgrammingPanel.PuppyFinishMovingEvent += OnPuppyFinishMoving;
	}

	private void OnPuppyFinishMoving()
	{
		ProgrammingPanel.PuppyFinishMovingEvent -= OnPuppyFinishMoving;
		m_programmingPanel.ProgramModificationAllowed = true;
		m_characterPopup.SayLine("PROGRAMMING_TUTORIAL_4", "nd_ch16_pp_04");
		m_programmingPanel.ShowFingerAtDeleteButton();
		m_waitingForTrash = true;
	}

	private void Finish()
	{
		m_programmingPanel.HideFinger();
		m_characterPopup.MoveCharacterOffScreen();
		m_characterPopup = null;
		if (TutorialFinishEvent != null)
		{
			TutorialFinishEvent();
		}
	}

	/// <summary>
	/// Removing a handler that was never added does nothing, so this is harmless at any step.
	/// </summary>
	private void Unsubscribe()
	{
		ProgrammingPanel.AddCommandEvent -= OnAddCommand;
		ProgrammingPanel.PlayClickEvent -= OnPlayClick;
		ProgrammingPanel.PuppyFinishMovingEvent -= OnPuppyFinishMoving;
	}
	#endregion
}
