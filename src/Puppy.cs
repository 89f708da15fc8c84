using UnityEngine;
using Prime31.ZestKit;
using PuppyStates;

/// <summary>
/// The programmable puppy on the level grid. Its state runs the current command each frame; entering
/// a cell collects the cell's star, tells the cell's object and reaches an ordinary goal.
/// </summary>
public class Puppy : MonoBehaviour
{
	#region Private Vars
	private IntVector2 m_gridPosition;
	private int m_direction = 1;
	private bool m_hovering;
	private bool m_crawling;
	private bool m_readyToExecuteNextCommand = true;
	private bool m_hasReachedGoal;
	private bool m_isPaused;
	private Animator m_animator;
	private RectTransform m_rectTransform;
	private ITween<Vector2> m_tween;
	private PuppyState m_state;
	private ProgrammingPanel m_programmingPanel;
	#endregion

	#region Public Properties
	public IntVector2 GridPosition
	{
		get { return m_gridPosition; }
		set { m_gridPosition = value; }
	}

	/// <summary>
	/// +1 faces right, -1 left; the picture is mirrored to match.
	/// </summary>
	public int Direction
	{
		get { return m_direction; }
		set
		{
			m_direction = value;
			Vector3 scale = transform.localScale;
			scale.x = Mathf.Abs(scale.x) * m_direction;
			transform.localScale = scale;
		}
	}

	public bool Hovering
	{
		get { return m_hovering; }
		set { m_hovering = value; }
	}

	public bool Crawling
	{
		get { return m_crawling; }
		set { m_crawling = value; }
	}

	public bool ReadyToExecuteNextCommand
	{
		get { return m_readyToExecuteNextCommand; }
		set { m_readyToExecuteNextCommand = value; }
	}

	public Animator Animator
	{
		get { return m_animator; }
	}

	public RectTransform RectTransform
	{
		get { return m_rectTransform; }
	}

	public ITween<Vector2> Tween
	{
		get { return m_tween; }
		set { m_tween = value; }
	}

	/// <summary>
	/// Leaves the old state and enters the new one at once, so a command clears the ready flag
	/// before the panel looks at it.
	/// </summary>
	public PuppyState State
	{
		get { return m_state; }
		set
		{
			if (m_state != null)
			{
				m_state.OnExit();
			}
			m_state = value;
			if (m_state != null)
			{
				m_state.OnEnter();
			}
		}
	}
	#endregion

	#region Unity Methods
	private void Awake()
	{
		m_animator = GetComponent<Animator>();
		m_rectTransform = GetComponent<RectTransform>();
		State = new IdleState(this);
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
	}

	/// <summary>
	/// The state's timers stand still while the game is paused.
	/// </summary>
	private void Update()
	{
		if (m_state != null && !m_isPaused)
		{
			m_state.OnUpdate();
		}
	}
	#endregion

	#region Public Methods
	public void OnEnterCell()
	{
		Cell cell = CurrentCell();
		// The first cell entered ends the level introduction.
		m_animator.SetBool("isInGameplay", true);
		m_crawling = cell.CellType == CellType.Crawl;
		if (cell.HasStar)
		{
			GameObject effect = (GameObject)Object.Instantiate(m_programmingPanel.StarCollectEffectPrefab);
			effect.transform.SetParent(cell.StarObject.transform.parent, false);
			effect.transform.position = cell.StarObject.transform.position;
			cell.CollectStar();
			m_programmingPanel.StarsCollectedCount++;
		}
		if (cell.CellGameObject != null)
		{
			DynamicCommandObject commandObject = cell.CellGameObject.GetComponent<DynamicCommandObject>();
			if (commandObject != null)
			{
				commandObject.OnEnterCell();
			}
		}
		// Bark goals succeed through the bark; a cell can be entered twice in one move, so the
		// goal counts once.
		if (cell.HasGoal && cell.CellType != CellType.Bark && !m_hovering && !m_hasReachedGoal)
		{
			m_hasReachedGoal = true;
			m_programmingPanel.TriggerSuccess();
		}
	}

	/// <summary>
	/// Moves the puppy into the layer the current cell switches to, changing what it is drawn behind.
	/// </summary>
	public void UpdateLayer()
	{
		Cell cell = CurrentCell();
		if (cell.HasLayerSwitch)
		{
			m_programmingPanel.AddTransformToLayer(transform, cell.LayerSwitch);
		}
	}

	public void PlayMoveForwardSound()
	{
		AudioManager.Instance.PlaySfx("puppy_move_forward");
	}

	public void PlayBarkSound()
	{
		AudioManager.Instance.PlaySfx("puppy_bark");
	}
	#endregion

	#region Private Methods
	private void OnGamePause()
	{
		m_isPaused = true;
	}

	private void OnGameUnpause()
	{
		m_isPaused = false;
	}

	private Cell CurrentCell()
	{
		if (m_programmingPanel == null)
		{
			m_programmingPanel = Object.FindObjectOfType<ProgrammingPanel>();
		}
		return m_programmingPanel.CellGrid[m_gridPosition.y, m_gridPosition.x];
	}
	#endregion
}
