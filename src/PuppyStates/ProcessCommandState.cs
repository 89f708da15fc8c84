/*
 * Carries out one programmed command for the puppy on the level grid, as one state of the puppy's
 * state machine. OnEnter reads the command from the panel's command list and highlights it. It
 * then checks the cells the move needs in the panel's CellGrid. A failed check is reported through
 * OnCommandError and the puppy stays put. A passing check sets GridPosition at once, starts a
 * ZestKit tween toward the new anchored position, fires animator triggers and sounds, and arms
 * countdown timers. OnUpdate runs those timers each frame, and the last one to expire sets
 * ReadyToExecuteNextCommand and swaps the puppy into IdleState.
 */
namespace PuppyStates
{

	using System.Collections;
	using UnityEngine;
	using Prime31.ZestKit;

	public class ProcessCommandState : PuppyState
	{
		/// <summary>
		/// Pause in seconds added after each command's own extra time before the puppy returns to
		/// idle; the completion delay is this plus the per-command time.
		/// </summary>
		private const float MaxTimeBetweenCommands = 0.7f;

		private Command m_command;
		private ProgrammingPanel m_programmingPanel;
		/// <summary>
		/// These countdowns are in seconds and are decremented in OnUpdate. Each one fires once
		/// when it drops from a positive value to zero or below, and is then reset to zero, so zero
		/// means inactive.
		/// </summary>
		private float m_timeUntilComplete;
		private float m_timeUntilMidpoint;
		private float m_timeUntilJumpApex;
		private float m_timeUntilBarkSound;
		private float m_timeUntilEnterCell;
		private float m_timeUntilTriggerSuccess;
		private float m_timeUntilMoveForwardSound;
		/// <summary>
		/// Index into the panel's CommandList; the command actually executed is read from the
		/// button at this index.
		/// </summary>
		private int m_commandIndex;

		public ProcessCommandState( Puppy puppy, Command command, int commandIndex )
			: base( puppy )
		{
			m_command = command;
			m_commandIndex = commandIndex;
		}

		public override void OnEnter()
		{
			base.OnEnter();

			// Set back to true only when m_timeUntilComplete expires in OnUpdate, so the next
			// command waits for this one.
			Puppy.ReadyToExecuteNextCommand = false;

			// Setup some useful references.
			m_programmingPanel = Object.FindObjectOfType<ProgrammingPanel>();
			// The grid is indexed [y, x]: GetLength(0) counts rows and GetLength(1) counts
			// columns. Row y - 1 is the cell below, since hovering up adds cellHeight to the
			// position.
			Cell[,] grid = m_programmingPanel.CellGrid;
			float cellWidth = m_programmingPanel.GridCellWidth;
			float cellHeight = m_programmingPanel.GridCellHeight;

			// Extra seconds this command needs beyond MaxTimeBetweenCommands; it is combined into
			// m_timeUntilComplete at the end of OnEnter.
			float time = 0.0f;

			Debug.Log("ProcessCommandState::OnEnter - " + m_commandIndex);

			if( m_commandIndex > 0 )
			{
				m_timeUntilComplete = MaxTimeBetweenCommands + time;
			}

			time = 0.0f;

			// Highlight the current command.
			m_programmingPanel.HideCommandHighlight();

			// m_commandIndex must be a valid index into CommandList.
			CommandButton activeCommandButton = m_programmingPanel.CommandList[m_commandIndex];
			Command activeCommand = activeCommandButton.Command;
			Debug.Log("ProcessCommand - " + activeCommand.ToString());
			m_programmingPanel.StartCoroutine(m_programmingPanel.SetActiveCommand(activeCommandButton));

			// While hovering, only HoverUp, HoverDown, Loop, Move and TurnAround are allowed. Any
			// other command reports an error and returns early with a 0.7s completion delay, which
			// also skips the camera focus below.
			if( Puppy.Hovering && activeCommand != Command.HoverDown && activeCommand != Command.HoverUp && activeCommand != Command.Loop && activeCommand != Command.Move && activeCommand != Command.TurnAround )
			{
				m_timeUntilComplete = MaxTimeBetweenCommands + time;
				OnCommandError();

				return;
			}

			// Cleared by commands that should not move the camera here, namely a successful
			// Activate and the arcing jump.
			bool focusCameraOnGoal = true;

			Vector2 puppyTargetPosition = Puppy.RectTransform.anchoredPosition;

			// Every case either reports an error and breaks, leaving GridPosition unchanged, or
			// updates GridPosition right away and tweens the anchored position to match it.
			switch( activeCommand )
			{
			case Command.Move:
			case Command.Crawl:
			case Command.Roll:
				// Direction is 1 or -1, so the target is the neighbouring column. The target must
				// lie inside the grid and must not be a Block, Kickable or Pushable cell. Unless
				// the puppy is hovering or on row 0, the cell under the target must not be Empty,
				// so the puppy cannot walk off a ledge.
				if( Puppy.GridPosition.x + Puppy.Direction < 0 )
				{
					OnCommandError();
					break;
				}
				if( Puppy.GridPosition.x + Puppy.Direction >= grid.GetLength(1) )
				{
					OnCommandError();
					break;
				}
				if( grid[Puppy.GridPosition.y, Puppy.GridPosition.x + Puppy.Direction].CellType == CellType.Block )
				{
					OnCommandError();
					break;
				}
				if( grid[Puppy.GridPosition.y, Puppy.GridPosition.x + Puppy.Direction].CellType == CellType.Kickable )
				{
					OnCommandError();
					break;
				}
				if( grid[Puppy.GridPosition.y, Puppy.GridPosition.x + Puppy.Direction].CellType == CellType.Pushable )
				{
					OnCommandError();
					break;
				}
				if( ( Puppy.GridPosition.y != 0 ) && !Puppy.Hovering && grid[Puppy.GridPosition.y - 1, Puppy.GridPosition.x + Puppy.Direction].CellType == CellType.Empty )
				{
					OnCommandError();
					break;
				}

				// Because && binds tighter than ||, the check below reads: Crawl or Roll fails
				// unless the target is a Crawl or Empty cell, and Move fails on a Crawl cell. For
				// example, a Crawl cell ahead rejects Move but accepts Crawl and Roll.
				bool cannotCrawl = grid[Puppy.GridPosition.y, Puppy.GridPosition.x + Puppy.Direction].CellType != CellType.Crawl &&
					grid[Puppy.GridPosition.y, Puppy.GridPosition.x + Puppy.Direction].CellType != CellType.Empty;

				bool isCrawlCell = grid[Puppy.GridPosition.y, Puppy.GridPosition.x + Puppy.Direction].CellType == CellType.Crawl;

				if( ( activeCommand == Command.Crawl || activeCommand == Command.Roll ) && cannotCrawl || activeCommand == Command.Move && isCrawlCell )
				{
					OnCommandError();
					break;
				}

				// Move one x.
				Puppy.GridPosition = new IntVector2( Puppy.GridPosition.x + Puppy.Direction, Puppy.GridPosition.y );
				puppyTargetPosition.x += Puppy.Direction * cellWidth;

				// Extra time is 0.15s for Move, 0.25s for Roll and 0.6s for Crawl. A Move
				// therefore completes after 0.7 + 0.15 = 0.85s.
				if( activeCommand == Command.Move )
				{
					if( !Puppy.Hovering )
					{
						Puppy.Animator.SetTrigger( "walk" );
					}
					time = 0.15f;
				}
				else if( activeCommand == Command.Roll )
				{
					Puppy.Animator.SetTrigger( "roll" );
				}
				else if( activeCommand == Command.Crawl )
				{
					Puppy.Animator.SetTrigger( "crawl" );
				}

				// Each midpoint is half its tween's duration (0.45 of 0.9, 0.4165 of 0.833, 0.5335
				// of 1.067), so OnPuppyTweenMidpoint runs halfway across. The completion handler
				// then enters the new cell.
				if( activeCommand == Command.Roll )
				{
					m_timeUntilMidpoint = 0.45f;
					Puppy.Tween = Puppy.RectTransform.ZKanchoredPositionTo( puppyTargetPosition, 0.9f ).setEaseType( EaseType.Linear ).setCompletionHandler( ( ( tw ) =>
					{
						Puppy.OnEnterCell();
					} ) );
					Puppy.Tween.start();
					time += 0.25f;
				}
				else if( activeCommand == Command.Move )
				{
					m_timeUntilMidpoint = 0.4165f;
					Puppy.Tween = Puppy.RectTransform.ZKanchoredPositionTo( puppyTargetPosition, 0.833f ).setEaseType( EaseType.Linear ).setCompletionHandler( ( ( tw ) =>
					{
						Puppy.OnEnterCell();
					} ) );
					Puppy.Tween.start();
				}
				else
				{
					m_timeUntilMidpoint = 0.5335f;
					Puppy.Tween = Puppy.RectTransform.ZKanchoredPositionTo( puppyTargetPosition, 1.067f ).setEaseType( EaseType.Linear ).setCompletionHandler( ( ( tw ) =>
					{
						Puppy.OnEnterCell();
					} ) );
					Puppy.Tween.start();
					time += 0.6f;
				}

				if( Puppy.Hovering )
				{
					AudioManager.Instance.PlaySfx( "puppy_hover" );
				}
				else
				{
					AudioManager.Instance.PlaySfx( "puppy_move_forward" );
				}

				break;

			case Command.HoverUp:
				// Needs a row above the puppy, and that cell must be Empty. Hovering and the
				// animator's isHovering are set before the rise.
				if( Puppy.GridPosition.y + 1 >= grid.GetLength(0) )
				{
					OnCommandError();
					break;
				}
				if( grid[Puppy.GridPosition.y + 1, Puppy.GridPosition.x].CellType != CellType.Empty )
				{
					OnCommandError();
					break;
				}

				Puppy.Hovering = true;

				// Move one y.
				Puppy.GridPosition = new IntVector2( Puppy.GridPosition.x, Puppy.GridPosition.y + 1 );
				puppyTargetPosition.y += cellHeight;

				m_timeUntilMidpoint = 0.3f;
				Puppy.Tween = Puppy.RectTransform.ZKanchoredPositionTo( puppyTargetPosition, 0.6f ).setEaseType( EaseType.CubicOut ).setCompletionHandler( ( ( tw ) =>
				{
					Puppy.OnEnterCell();
				} ) );
				Puppy.Tween.start();
				Puppy.Animator.SetTrigger( "hoverUp" );
				Puppy.Animator.SetBool( "isHovering", true );

				AudioManager.Instance.PlaySfx( "puppy_hover" );

				break;

			case Command.HoverDown:
				// Hover down only works while hovering. If the cell below is occupied, the puppy
				// lands where it is: GridPosition does not change, the midpoint logic runs at once
				// and OnEnterCell follows 0.3s later.
				if( Puppy.Hovering )
				{
					if( Puppy.GridPosition.y > 0 && grid[Puppy.GridPosition.y - 1, Puppy.GridPosition.x].IsOccupied() )
					{
						Puppy.Hovering = false;
						Puppy.Animator.SetBool( "isHovering", false );
						Puppy.Animator.SetTrigger( "hoverDown" );
						OnPuppyTweenMidpoint();

						m_timeUntilEnterCell = 0.3f;

						AudioManager.Instance.PlaySfx( "puppy_hover" );

						break;
					}

					// Move one y.
					Puppy.GridPosition = new IntVector2( Puppy.GridPosition.x, Puppy.GridPosition.y - 1 );
					puppyTargetPosition.y -= cellHeight;
					m_timeUntilMidpoint = 0.3f;
					Puppy.Tween = Puppy.RectTransform.ZKanchoredPositionTo( puppyTargetPosition, 0.6f ).setEaseType( EaseType.CubicOut ).setCompletionHandler( ( ( tw ) =>
					{
						Puppy.OnEnterCell();
					} ) );
					Puppy.Tween.start();
					Puppy.Animator.SetTrigger( "hoverDown" );

					// After dropping one row, hovering ends if the puppy is now on row 0 or above
					// a non-Empty cell; otherwise it keeps hovering.
					if( Puppy.GridPosition.y != 0 )
					{
						if( Puppy.GridPosition.y > 0 && grid[Puppy.GridPosition.y - 1, Puppy.GridPosition.x].CellType != CellType.Empty )
						{
							Puppy.Hovering = false;
							Puppy.Animator.SetBool( "isHovering", false );
						}
					}
					else
					{
						Puppy.Hovering = false;
						Puppy.Animator.SetBool( "isHovering", false );
					}

					AudioManager.Instance.PlaySfx( "puppy_hover" );
				}
				else
				{
					OnCommandError();
				}

				break;

			case Command.JumpUp:
				// First jump variant: climb onto a Block directly ahead. The cells above that
				// block and above the puppy must not be Blocks. The tween is delayed 0.35s for the
				// take-off animation, so the midpoint is 0.35 + 0.3 = 0.65s.
				if( Puppy.GridPosition.x + 1 * Puppy.Direction < grid.GetLength(1) &&
					Puppy.GridPosition.x + 1 * Puppy.Direction >= 0 &&
					Puppy.GridPosition.y + 1 < grid.GetLength(0) &&
					grid[Puppy.GridPosition.y, Puppy.GridPosition.x + 1 * Puppy.Direction].CellType == CellType.Block &&
					grid[Puppy.GridPosition.y + 1, Puppy.GridPosition.x + 1 * Puppy.Direction].CellType != CellType.Block &&
					grid[Puppy.GridPosition.y + 1, Puppy.GridPosition.x].CellType != CellType.Block )
				{
					// Move up and over.
					Puppy.GridPosition = new IntVector2( Puppy.GridPosition.x + Puppy.Direction, Puppy.GridPosition.y + 1 );
					puppyTargetPosition.x += cellWidth * Puppy.Direction;
					puppyTargetPosition.y += cellHeight;
					m_timeUntilMidpoint = 0.65f;
					Puppy.Tween = Puppy.RectTransform.ZKanchoredPositionTo( puppyTargetPosition, 0.6f ).setEaseType( EaseType.CubicOut ).setCompletionHandler( ( ( tw ) =>
					{
						Puppy.OnEnterCell();
					} ) );
					Puppy.Tween.setDelay( 0.35f );
					Puppy.Tween.start();
					Puppy.Animator.SetTrigger( "jumpUp" );

					time += 0.35f;

					AudioManager.Instance.PlaySfx( "puppy_move_forward" );
				}
				else if( ChapterManager.Instance.SelectedChapterIndex == 5 && ProgrammingPanel.TutorialLevel == -1 &&
						 Puppy.GridPosition.x + 2f * Puppy.Direction < grid.GetLength(1) &&
						 Puppy.GridPosition.x + 2f * Puppy.Direction >= 0 &&
						 Puppy.GridPosition.y + 1 < grid.GetLength(0) &&
						 grid[Puppy.GridPosition.y, Puppy.GridPosition.x + 2 * Puppy.Direction].CellType == CellType.Block &&
						 grid[Puppy.GridPosition.y + 1, Puppy.GridPosition.x + 2 * Puppy.Direction].CellType != CellType.Block )
				{
					// Second variant, used only when the selected chapter index is 5 and
					// TutorialLevel is -1: land on top of a Block two columns ahead. Timing
					// matches the one-column jump.
					Puppy.GridPosition = new IntVector2( Puppy.GridPosition.x + 2 * Puppy.Direction, Puppy.GridPosition.y + 1 );
					puppyTargetPosition.x += cellWidth * 2 * Puppy.Direction;
					puppyTargetPosition.y += cellHeight;
					m_timeUntilMidpoint = 0.65f;
					Puppy.Tween = Puppy.RectTransform.ZKanchoredPositionTo( puppyTargetPosition, 0.6f ).setEaseType( EaseType.CubicOut ).setCompletionHandler( ( ( tw ) =>
					{
						Puppy.OnEnterCell();
					} ) );

					Puppy.Tween.setDelay( 0.35f );
					Puppy.Tween.start();
					Puppy.Animator.SetTrigger( "jumpUp" );

					time += 0.35f;

					AudioManager.Instance.PlaySfx( "puppy_move_forward" );
				}
				else if( grid.GetLength(0) > Puppy.GridPosition.y + 1 &&
						 grid[Puppy.GridPosition.y + 1, Puppy.GridPosition.x].CellType != CellType.Block &&
						 Puppy.GridPosition.x + Puppy.Direction >= 0 &&
						 Puppy.GridPosition.x  + Puppy.Direction < grid.GetLength( 1 ) &&
						 !grid[Puppy.GridPosition.y + 1, Puppy.GridPosition.x + Puppy.Direction].IsOccupied() &&
						 !grid[Puppy.GridPosition.y, Puppy.GridPosition.x + Puppy.Direction].IsOccupied() &&
						 grid[Puppy.GridPosition.y, Puppy.GridPosition.x + Puppy.Direction].CellType != CellType.Crawl )
				{
					// Arcing jump needed.
					focusCameraOnGoal = false;
					// Third variant: an arc into open space one column ahead and one row up, used
					// when no block is there to land on. The puppy then falls to the nearest
					// ground.
					IntVector2 newGridPosition = new IntVector2( Puppy.GridPosition.x + Puppy.Direction, Puppy.GridPosition.y + 1 );
					Puppy.GridPosition = newGridPosition;
					puppyTargetPosition.x += Puppy.Direction * m_programmingPanel.GridCellWidth;
					puppyTargetPosition.y += m_programmingPanel.GridCellHeight;
					// When the 0.3s rise ends, the handler enters the cell and asks the panel for
					// the ground row below. It then tweens down at 0.3s per row. For example,
					// rising to y = 3 over ground index 1 gives yDistance 2, a 0.6s fall, and a
					// midpoint of 0.5 * 1 + 0.15 + 0.3 = 0.95s.
					Puppy.Tween = Puppy.RectTransform.ZKanchoredPositionTo( puppyTargetPosition, 0.3f ).setEaseType( EaseType.QuadOut ).setCompletionHandler( ( ( tw ) =>
					{
						OnPuppyTweenMidpoint();
						Puppy.OnEnterCell();
						int newGroundIndexY = m_programmingPanel.GetNearestGroundIndex(newGridPosition.x, newGridPosition.y);
						int yDistance = newGridPosition.y - newGroundIndexY;
						newGridPosition.y = newGroundIndexY;
						Puppy.GridPosition = new IntVector2(newGridPosition.x, newGridPosition.y);
						puppyTargetPosition.y -= m_programmingPanel.GridCellHeight * yDistance;
						Puppy.UpdateLayer();
						m_timeUntilMidpoint = 0.5f * (yDistance - 1) + 0.15f + 0.3f;
						Puppy.Tween = Puppy.RectTransform.ZKanchoredPositionTo(puppyTargetPosition, 0.3f * yDistance).setEaseType(EaseType.Linear).setCompletionHandler(OnJumpFinished);
						Puppy.Tween.start();
						m_programmingPanel.FocusCameraOnGridCell( Puppy.GridPosition, 0.3f * yDistance );
					} ) );
					Puppy.Tween.setDelay( 0.35f );
					Puppy.Tween.start();
					Puppy.Animator.SetTrigger( "jumpUp" );
					// Cleared in OnJumpFinished once the fall tween completes.
					m_programmingPanel.WaitingOnExternalCommand = true;
					focusCameraOnGoal = false;

					AudioManager.Instance.PlaySfx( "puppy_move_forward" );
				}
				else
				{
					OnCommandError();
				}

				break;

			case Command.JumpDown:
				// Needs an Empty cell ahead, a row below, and a cell below-ahead that is neither a
				// Block nor Pushable.
				if (Puppy.GridPosition.x + 1 * Puppy.Direction >= 0 && 
				    Puppy.GridPosition.x + 1 * Puppy.Direction < grid.GetLength(1) &&
				    grid[Puppy.GridPosition.y, Puppy.GridPosition.x + 1 * Puppy.Direction].CellType == CellType.Empty &&
				    Puppy.GridPosition.y > 0 && 
				    grid[Puppy.GridPosition.y - 1, Puppy.GridPosition.x + 1 * Puppy.Direction].CellType != CellType.Block &&
				    grid[Puppy.GridPosition.y - 1, Puppy.GridPosition.x + 1 * Puppy.Direction].CellType != CellType.Pushable)
				{
					Puppy.GridPosition = new IntVector2(Puppy.GridPosition.x + 1 * Puppy.Direction, Puppy.GridPosition.y);
					puppyTargetPosition.x += cellWidth * Puppy.Direction;
					Puppy.Animator.SetTrigger("jumpDown");
					AudioManager.Instance.PlaySfx("puppy_move_forward");
					// Drops the target row by row until a Block is directly underneath or row 0 is
					// reached. For example, starting at y = 3 with Blocks only on row 0, the puppy
					// lands on y = 1. The whole drop is one 0.6s tween after the 0.35s delay.
					while( Puppy.GridPosition.y > 0 && grid[Puppy.GridPosition.y - 1, Puppy.GridPosition.x].CellType != CellType.Block )
					{
						Puppy.GridPosition = new IntVector2( Puppy.GridPosition.x, Puppy.GridPosition.y - 1 );
						puppyTargetPosition.y -= cellHeight;
					}
					m_timeUntilMidpoint = 0.65f;
					Puppy.Tween = Puppy.RectTransform.ZKanchoredPositionTo(puppyTargetPosition, 0.6f).setEaseType(EaseType.CubicOut).setCompletionHandler( ( ( tw ) =>
					{
						Puppy.OnEnterCell();
					} ) );
					Puppy.Tween.setDelay(0.35f);
					Puppy.Tween.start();

					time += 0.35f;
				}
				else
				{
					OnCommandError();
				}

				break;

			case Command.TurnAround:
				// Only flips Direction between 1 and -1. There is no tween, so the command
				// finishes after the base 0.7s pause.
				Puppy.Direction *= -1;
				AudioManager.Instance.PlaySfx( "puppy_move_forward" );
				break;

			case Command.Kick:
				// On success the cell becomes Empty at once, so later commands treat it as free
				// while the object itself reacts 0.35s later in DelayedKick. The kick animation
				// plays whether or not the kick succeeds.
				if (Puppy.GridPosition.x + Puppy.Direction >= 0 && 
				    Puppy.GridPosition.x + Puppy.Direction < grid.GetLength(1) &&
				    grid[Puppy.GridPosition.y, Puppy.GridPosition.x + Puppy.Direction].CellType == CellType.Kickable)
				{
					Cell cell = grid[Puppy.GridPosition.y, Puppy.GridPosition.x + Puppy.Direction];
					GameObject kickedObject = cell.CellGameObject;
					m_programmingPanel.StartCoroutine(DelayedKick(kickedObject));
					cell.CellType = CellType.Empty;
					Puppy.Animator.SetTrigger("kick");
				}
				else
				{
					Puppy.Animator.SetTrigger("kick");
					OnCommandError();
				}
				Puppy.PlayMoveForwardSound();
				break;

			case Command.Activate:
				// Stops any puppy tween still running before the activation.
				if( Puppy.Tween != null && Puppy.Tween.isRunning() )
				{
					Puppy.Tween.stop( false );
				}

				// Succeeds if the current cell is Activatable, in which case its
				// DynamicCommandObject, if present, gets OnActivate, or if the panel's State
				// accepts the cell. Because of short-circuiting, State.OnCellActivated is not
				// called once handled is already true.
				bool handled = false;

				Cell activatedCell = grid[Puppy.GridPosition.y, Puppy.GridPosition.x];
				if( activatedCell.CellType == CellType.Activatable )
				{
					DynamicCommandObject dco = activatedCell.CellGameObject.GetComponent<DynamicCommandObject>();
					if( dco != null )
					{
						dco.OnActivate();
					}

					focusCameraOnGoal = false;

					handled = true;
				}

				if( m_programmingPanel.State != null )
				{
					handled = handled || m_programmingPanel.State.OnCellActivated( grid[Puppy.GridPosition.y, Puppy.GridPosition.x] );
				}

				if( !handled )
				{
					OnCommandError();
				}
				else
				{
					Puppy.Animator.SetTrigger("activate");
					time = 1.0f;
				}

				break;

			case Command.Bark:
				Puppy.Animator.SetTrigger( "bark" );
				// Bark finishes after 0.7 + 0.8 = 1.5s and plays its sound at 0.75s. On a Bark
				// cell the goal icon is dismissed now and the panel's success fires 1.5s later.
				// OnUpdate checks success before completion.
				time = 0.8f;
				Cell barkCell = grid[Puppy.GridPosition.y, Puppy.GridPosition.x];
				if ( barkCell.CellType == CellType.Bark)
				{
					m_programmingPanel.DismissGoalIcon();
					m_timeUntilTriggerSuccess = 1.5f;
				}
				m_timeUntilBarkSound = 0.75f;
				break;

			case Command.Beg:
				Puppy.Animator.SetTrigger( "beg" );
				// Beg plays the move-forward sound now and again at 2.2s, and completes at 2.7s.
				time = 2.0f;
				Puppy.PlayMoveForwardSound();
				m_timeUntilMoveForwardSound = 2.2f;
				break;

			case Command.Scratch:
				Puppy.Animator.SetTrigger( "scratch" );
				time = 1.5f;
				break;

			case Command.Push:
				if( Puppy.GridPosition.x + Puppy.Direction >= grid.GetLength( 1 ) || Puppy.GridPosition.x < 0 )
				{
					OnCommandError();
				}
				else
				{
					if (Puppy.GridPosition.x + Puppy.Direction >= 0 && Puppy.GridPosition.x + Puppy.Direction < grid.Length && grid[Puppy.GridPosition.y, Puppy.GridPosition.x + Puppy.Direction].CellType == CellType.Pushable)
					{
						// The pushed object must carry a PushableObject that allows the current
						// direction. The puppy then steps into the object's old cell with a 0.6s
						// linear tween, with its midpoint at 0.3s.
						Cell cell = grid[Puppy.GridPosition.y, Puppy.GridPosition.x + Puppy.Direction];
						GameObject pushedObject = cell.CellGameObject;
						PushableObject pushableObject = pushedObject.GetComponent<PushableObject>();
						bool pushed = false;
						if( pushableObject != null )
						{
							// The object is pushed only when it allows that direction; else the
							// puppy stays out of the object's cell.
							if( Puppy.Direction == 1 && pushableObject.CanPushToRight )
							{
								pushableObject.PushToRight();
								pushed = true;
							}
							else if( Puppy.Direction == -1 && pushableObject.CanPushToLeft )
							{
								pushableObject.PushToLeft();
								pushed = true;
							}
						}
						if( !pushed )
						{
							OnCommandError();
							break;
						}
						Puppy.GridPosition = new IntVector2( Puppy.GridPosition.x + Puppy.Direction, Puppy.GridPosition.y );
						puppyTargetPosition.x += Puppy.Direction * cellWidth;
						Puppy.Animator.SetTrigger( "push" );
						m_timeUntilMidpoint = 0.3f;
						Puppy.Tween = Puppy.RectTransform.ZKanchoredPositionTo( puppyTargetPosition, 0.6f ).setEaseType( EaseType.Linear ).setCompletionHandler( ( ( tw ) =>
						{
							Puppy.OnEnterCell();
						} ) );
						Puppy.Tween.start();

						AudioManager.Instance.PlaySfx( "puppy_move_forward" );
					}
					else
					{
						OnCommandError();
					}
				}
				break;
			default:
				break;
			}

			// Centres the camera over 0.6s on the puppy's grid cell, which the cases above have
			// already updated.
			if( focusCameraOnGoal )
			{
				m_programmingPanel.FocusCameraOnGridCell( Puppy.GridPosition, 0.6f );
			}

			// Set even after an error, so a failed command still waits MaxTimeBetweenCommands plus
			// any extra time before the next one runs.
			m_timeUntilComplete = MaxTimeBetweenCommands + time;
		}

		/// <summary>
		/// Error handling is left entirely to the panel; the failed command's case leaves the
		/// puppy's position unchanged.
		/// </summary>
		private void OnCommandError()
		{
			m_programmingPanel.OnCommandError();
		}

		public override void OnUpdate()
		{
			base.OnUpdate();

			if( m_timeUntilMidpoint > 0.0f )
			{
				m_timeUntilMidpoint -= Time.deltaTime;
				if( m_timeUntilMidpoint <= 0.0f )
				{
					OnPuppyTweenMidpoint();
					m_timeUntilMidpoint = 0.0f;
				}
			}

			if( m_timeUntilJumpApex > 0.0f )
			{
				m_timeUntilJumpApex -= Time.deltaTime;
				if( m_timeUntilJumpApex <= 0.0f )
				{
					OnReachJumpApex();
					m_timeUntilJumpApex = 0.0f;
				}
			}

			if( m_timeUntilBarkSound > 0.0f )
			{
				m_timeUntilBarkSound -= Time.deltaTime;
				if( m_timeUntilBarkSound <= 0.0f )
				{
					Puppy.PlayBarkSound();
					m_timeUntilBarkSound = 0.0f;
				}
			}

			if( m_timeUntilTriggerSuccess > 0.0f )
			{
				m_timeUntilTriggerSuccess -= Time.deltaTime;
				if( m_timeUntilTriggerSuccess <= 0.0f )
				{
					m_programmingPanel.TriggerSuccess();
					m_timeUntilTriggerSuccess = 0.0f;
				}
			}

			if( m_timeUntilEnterCell > 0.0f )
			{
				m_timeUntilEnterCell -= Time.deltaTime;
				if( m_timeUntilEnterCell <= 0.0f )
				{
					Puppy.OnEnterCell();
					m_timeUntilEnterCell = 0.0f;
				}
			}

			if( m_timeUntilMoveForwardSound > 0.0f )
			{
				m_timeUntilMoveForwardSound -= Time.deltaTime;
				if( m_timeUntilMoveForwardSound <= 0.0f )
				{
					Puppy.PlayMoveForwardSound();
					m_timeUntilMoveForwardSound = 0.0f;
				}
			}

			// Checked last, so any other timer expiring in the same frame fires before this state
			// is replaced by IdleState.
			if( m_timeUntilComplete > 0.0f )
			{
				m_timeUntilComplete -= Time.deltaTime;
				if( m_timeUntilComplete <= 0.0f )
				{
					Puppy.ReadyToExecuteNextCommand = true;

					Puppy.State = new IdleState(Puppy);
					m_timeUntilComplete = 0.0f;
				}
			}
		}

		/// <summary>
		/// Runs halfway through a move via m_timeUntilMidpoint, or directly from hover-down and the
		/// arcing jump. It reads the already-updated GridPosition and returns early past the grid's
		/// upper bounds. A goal is dismissed on a non-Bark cell when not hovering, since Bark goals
		/// are dismissed by the Bark command. A Crawl cell sets Crawling, and the puppy's layer is
		/// always refreshed.
		/// </summary>
		public void OnPuppyTweenMidpoint()
		{
			Cell[,] grid = m_programmingPanel.CellGrid;
			if (Puppy.GridPosition.y >= grid.GetLength(0) || Puppy.GridPosition.x >= grid.GetLength(1))
			{
				Debug.Log("Out of range");
				return;
			}
			Cell puppyCell = grid[Puppy.GridPosition.y, Puppy.GridPosition.x];

			if (puppyCell.CellType != CellType.Bark && puppyCell.HasGoal && !Puppy.Hovering)
			{
				m_programmingPanel.DismissGoalIcon();
			}

			if (puppyCell.CellType == CellType.Crawl)
			{
				Puppy.Crawling = true;
			}

			Puppy.UpdateLayer();
		}

		/// <summary>
		/// Completion handler for the arcing jump's fall; it releases the wait set when that jump
		/// started.
		/// </summary>
		private void OnJumpFinished( Prime31.ZestKit.ITween<Vector2> tween )
		{
			m_programmingPanel.WaitingOnExternalCommand = false;
			Puppy.OnEnterCell();
		}

		public override void OnExit()
		{
			base.OnExit();
		}

		private void OnReachJumpApex()
		{
			Puppy.OnEnterCell();
			Puppy.GridPosition = new IntVector2( Puppy.GridPosition.x, Puppy.GridPosition.y - 1 );
		}

		/// <summary>
		/// Runs as a coroutine on the panel after a 0.35s delay. A KickableObject receives OnKick
		/// with true when the puppy faces right (Direction 1); an object without one is destroyed
		/// instead. The kick sound plays in both cases.
		/// </summary>
		private IEnumerator DelayedKick(GameObject gameObject)
		{
			yield return new WaitForSeconds(0.35f);
			KickableObject kickableObject = gameObject.GetComponent<KickableObject>();
			if(kickableObject != null)
			{
				kickableObject.OnKick(Puppy.Direction == 1);
			}
			else
			{
				Object.Destroy(gameObject);
			}
			AudioManager.Instance.PlaySfx( "sfx_kick_object" );
		}
	}
}
