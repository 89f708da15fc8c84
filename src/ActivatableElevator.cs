/*
 * Moves an object between two grid cells when it is activated, carrying the puppy with it, then
 * swaps its current and target cells so the next activation moves it back. OnActivate starts a
 * delayed anchored-position tween, reparents the puppy under this object, pans the camera with the
 * same delay and duration, and updates the grid at once. OnMovementComplete restores the puppy's
 * parent and clears the panel's waiting flag. Game pause events pause and resume the running
 * tween.
 */
using UnityEngine;
using Prime31.ZestKit;
using UnityEngine.SceneManagement;

public class ActivatableElevator : DynamicCommandObject
{
	private int m_targetCellX;
	private int m_targetCellY;
	/// <summary>
	/// Holds the puppy's parent from before the ride, not the puppy itself, so that parent can be
	/// restored when the move completes.
	/// </summary>
	private Transform m_originalPuppyTransform;
	
	private const float MovementDelay = 1f;
	private const float MovementDuration = 3f;
	
	private ITween<Vector2> m_movementTween;

	public override void Start () 
	{
		base.Start();

		m_targetCellX = MetaData.GetIntValue("targetCellX");
		m_targetCellY = MetaData.GetIntValue("targetCellY");
	}

	private void OnEnable()
	{
		GameStateManager.GamePause += OnGamePause;
		GameStateManager.GameUnpause += OnGameUnpause;
	}

	private void OnDisable()
	{
		GameStateManager.GamePause -= OnGamePause;
		GameStateManager.GameUnpause -= OnGameUnpause;

		if(m_movementTween != null)
		{
			if(m_movementTween.isRunning())
			{
				m_movementTween.stop(false);
			}

			m_movementTween = null;
		}
	}

	private void OnGamePause()
	{
		if(m_movementTween != null)
		{
			m_movementTween.pause();
		}
	}

	private void OnGameUnpause()
	{
		if(m_movementTween != null)
		{
			m_movementTween.resume();
		}
	}

	public override void OnActivate()
	{
		base.OnActivate ();

		var panel = FindObjectOfType<ProgrammingPanel>();
		var worldPos = panel.GetWorldPositionFromGrid(new Vector2(m_targetCellX, m_targetCellY));

		var rectTransform = (RectTransform) transform;

		m_movementTween = rectTransform.ZKanchoredPositionTo(new Vector2(worldPos.x, worldPos.y), MovementDuration)
			.setDelay(MovementDelay)
			.setEaseType(EaseType.QuadInOut)
			.setCompletionHandler(OnMovementComplete)
			.setFrom(rectTransform.anchoredPosition3D);

		m_movementTween.start();

		m_originalPuppyTransform = panel.PuppyTransform.parent;
		panel.PuppyTransform.SetParent(transform);
		panel.FocusCameraOnGridCell(new IntVector2(m_targetCellX, m_targetCellY), MovementDuration, MovementDelay, EaseType.CubicInOut);

		panel.Puppy.GridPosition = new IntVector2(m_targetCellX, m_targetCellY);
		panel.WaitingOnExternalCommand = true;


		// CellGrid is indexed [y, x]. The grid cells, the puppy's grid position and GridPosition
		// all change right away, before the 1 s delay and the 3 s move have run.
		var currentCell = panel.CellGrid[(int)GridPosition.y, (int)GridPosition.x];
		var targetCell = panel.CellGrid[m_targetCellY, m_targetCellX];

		currentCell.CellType = CellType.Empty;
		currentCell.CellGameObject = null;

		targetCell.CellType = CellType.Activatable;
		targetCell.CellGameObject = gameObject;

		var oldX = (int) GridPosition.x;
		var oldY = (int) GridPosition.y;

		var target = new Vector2(m_targetCellX, m_targetCellY);
		// Swaps target and position. An elevator at (2,3) with target (2,7) ends with GridPosition
		// (2,7) and target fields (2,3), so it shuttles back on the next activation.
		m_targetCellX = oldX;
		m_targetCellY = oldY;

		GridPosition = target;
	}

	private void OnMovementComplete(ITween<Vector2> tween)
	{
		Debug.Log("Elevator Moved");
		var panel = FindObjectOfType<ProgrammingPanel>();
		panel.PuppyTransform.SetParent(m_originalPuppyTransform);

		panel.WaitingOnExternalCommand = false;
	}
}
