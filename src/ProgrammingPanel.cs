/*
 * Runs one puppy-programming level. On enable it reads a JSON level description from Resources,
 * optionally after an asset batch loads. From it, it builds backgrounds, named layers, objects,
 * images and a [y, x] grid of Cell values inside the scrolling transform, then spawns the puppy
 * and, after a delayed camera move or state introduction, starts the tutorial or free play. The
 * player fills m_commandList by clicking or dragging palette buttons; loop brackets share that
 * list, with null entries standing in for empty brackets. Play starts a coroutine that hands each
 * command to the puppy and steps the index through loop repeats. OnDisable unsubscribes and
 * destroys what was built, so the panel can be enabled again for another level.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31.ZestKit;
using Extensions = global::Extensions;

public class ProgrammingPanel : MonoBehaviour
{
	public delegate void AddCommandHandler(Command command);

	/// <summary>
	/// Raised with the command's value each time a command enters the program, from a palette click
	/// or a slot drop.
	/// </summary>
	public static event AddCommandHandler AddCommandEvent;

	public delegate void PlayClickHandler();

	/// <summary>
	/// Raised by RunCommands just after the execution coroutine has been started.
	/// </summary>
	public static event PlayClickHandler PlayClickEvent;

	public delegate void PuppyFinishMovingHandler();

	/// <summary>
	/// Raised through FireFinishMovingEvent, which ProcessCommandList calls when it walks off the
	/// end of the program with no loop repeats left.
	/// </summary>
	public static event PuppyFinishMovingHandler PuppyFinishMovingEvent;

	public delegate void InitialCameraMoveFinishHandler();

	/// <summary>
	/// Raised after the opening camera pan or state introduction completes, once the puppy has
	/// entered its cell and the tutorial has started.
	/// </summary>
	public static event InitialCameraMoveFinishHandler InitialCameraMoveFinishEvent;

	[SerializeField]
	private Button m_optionsButton;

	[SerializeField]
	private Button m_trashButton;

	[SerializeField]
	private Button m_puppyActionButton;

	[SerializeField]
	private Button m_commandListButton;

	[SerializeField]
	private Button m_cameraButton;

	[SerializeField]
	private Button m_loopButton;

	[SerializeField]
	private Button m_backButton;

	[SerializeField]
	private GameObject m_levelNumberContainer;

	[SerializeField]
	private Text m_levelNumberTextField;

	[SerializeField]
	private RectTransform m_scrollTransform;

	[SerializeField]
	private Transform m_commandBarTransform;

	[SerializeField]
	private GridLayoutGroup m_programBarGrid;

	[SerializeField]
	private Transform m_programBarSlots;

	[SerializeField]
	private CanvasGroup m_footerCanvasGroup;

	[SerializeField]
	private RectTransform m_currentCommandOverlay;

	[SerializeField]
	private RectTransform m_emptyCommand;

	[SerializeField]
	private RectTransform m_popupTransform;

	[SerializeField]
	private Image m_loopImage;

	[SerializeField]
	private Sprite m_loopOffSprite;

	[SerializeField]
	private Sprite m_loopOnSprite;

	[SerializeField]
	private GameObject m_starCollectEffect;

	[SerializeField]
	private RectTransform m_loopRectTransform;

	[SerializeField]
	private Text m_loopText;

	/// <summary>
	/// Searched front to back by GetCommandTutorialData. The first entry whose Command matches
	/// wins.
	/// </summary>
	[SerializeField]
	private CommandTutorialData[] m_commandTutorialData;

	/// <summary>
	/// -1 means a normal chapter page. Zero or more picks a tutorial level file, shows the back
	/// button and level number, and sends success to the cluebook instead of the recap.
	/// </summary>
	public static int TutorialLevel = -1;

	private RectTransform m_puppyTransform;

	/// <summary>
	/// The program in execution order. Entries are CommandButtons sitting in the program bar, or
	/// null where an empty loop bracket holds a slot. An index here is also an index into
	/// m_emptyCommands and the program bar slots.
	/// </summary>
	private List<CommandButton> m_commandList = new List<CommandButton>(7);

	private int m_executionCount;

	/// <summary>
	/// Indexed [y, x]. It is sized from the largest cell coordinates in the level data, and filled
	/// with Empty cells wherever the data has none.
	/// </summary>
	private Cell[,] m_cellGrid;

	private bool m_isExecuting;

	private float m_gridCellWidth;

	private float m_gridCellHeight;

	/// <summary>
	/// Kept so OnDisable can stop a program that is still running.
	/// </summary>
	private Coroutine m_processCommandListCoroutine;

	/// <summary>
	/// Camera pan tween. It is paused and resumed with the game.
	/// </summary>
	private ITween<Vector2> m_scrollTween;

	private ITween<Vector3> m_goalTween;

	private float m_backgroundWidth;

	private float m_backgroundHeight;

	private float m_aspectRatio;

	private float m_gridStartWorldX;

	private float m_gridStartWorldY;

	/// <summary>
	/// True from the start of a command drag until it is dropped or dragged off. While true, screen
	/// drags do not pan the camera.
	/// </summary>
	private bool m_draggingCommand;

	/// <summary>
	/// Recomputed on every tap from the tap's height on screen. It gates both drag panning and the
	/// FixedUpdate easing toward the target position.
	/// </summary>
	private bool m_allowPlayerDragging;

	private RectTransform m_finger;

	private bool m_hasFirstCommandBeenClicked;

	private int m_starsCollectedCount;

	private ProgrammingState m_programmingState;

	private string m_loadBatch;

	/// <summary>
	/// While true, ProcessCommandList holds on the current command even after the puppy reports it
	/// is ready.
	/// </summary>
	private bool m_waitingOnExternalCommand;

	/// <summary>
	/// Index of the next entry in m_commandsToIntroduce to present.
	/// </summary>
	private int m_currentTutorialCommand;

	private bool m_runPuppyAllowed = true;

	private bool m_programModificationAllowed = true;

	private bool m_loopButtonAllowed = true;

	private GameObject m_loopPrefab;

	/// <summary>
	/// Loop bracket currently being executed, and the extra passes still owed to it. Both are
	/// maintained by IncrementProcessCommandList.
	/// </summary>
	private LoopCommand m_loopCommand;

	private int m_loopsRemaining;

	private GameImage m_goalImage;

	private ITween<float> m_goalAlphaOutTween;

	private ITween<Vector3> m_goalScaleOutTween;

	/// <summary>
	/// Multiplied by the aspect ratio to give ScrollRectWidth; at 16:9 that is 768 × 1.777… ≈
	/// 1365.3.
	/// </summary>
	private const float BaseCameraHeight = 768f;

	private const float ScrollRectHeight = 614.4f;

	private const float CameraVerticallOffset = -0f;

	/// <summary>
	/// Upper bound for the scroll transform's anchored y in GetClampedBackgroundPosition.
	/// </summary>
	private const float CameraClampVerticalPadding = 15f;

	public const int MaxCommandCount = 8;

	private bool m_isPaused;

	private bool m_allowCameraControl;

	private Vector3 m_targetScrollTransformPosition;

	private Puppy m_puppy;

	/// <summary>
	/// Fraction of the remaining distance to the target covered in each FixedUpdate step.
	/// </summary>
	private const float CameraSlack = 0.25f;

	private CurrentCommandHighlight m_currentCommandHighlight;

	private CharacterPopup m_lastTutorialPopupCharacter;

	private List<Command> m_commandsAllowed;

	private List<CommandButton> m_commandButtons;

	/// <summary>
	/// Every loop bracket, in creation order. The LoopCommand property returns the first.
	/// </summary>
	private List<LoopCommand> m_loopCommands = new List<LoopCommand>(MaxCommandCount);

	private List<Command> m_commandsToIntroduce;

	private PuppyProgrammingTechSpawner m_techSpawner;

	/// <summary>
	/// One blank RectTransform per program slot. UpdateListDisplay moves one to the matching index
	/// wherever the list holds a null placeholder, so the grid layout keeps that slot empty.
	/// </summary>
	private RectTransform[] m_emptyCommands = new RectTransform[MaxCommandCount];

	private CommandButton m_draggedButton;

	public RectTransform ScrollTransform
	{
		get
		{
			return m_scrollTransform;
		}
	}

	public RectTransform PopupTransform
	{
		get
		{
			return m_popupTransform;
		}
	}

	public Cell[,] CellGrid
	{
		get
		{
			return m_cellGrid;
		}
	}

	public bool AllowCameraControl
	{
		get
		{
			return m_allowCameraControl;
		}
		set
		{
			m_allowCameraControl = value;
		}
	}

	public GridLayoutGroup ProgramBar
	{
		get
		{
			return m_programBarGrid;
		}
	}

	public CommandButton DraggedButton
	{
		get
		{
			return m_draggedButton;
		}
	}

	public GameObject StarCollectEffectPrefab
	{
		get
		{
			return m_starCollectEffect;
		}
	}

	public int StarsCollectedCount
	{
		get
		{
			return m_starsCollectedCount;
		}
		set
		{
			m_starsCollectedCount = value;
		}
	}

	public ProgrammingState State
	{
		get
		{
			return m_programmingState;
		}
	}

	public LoopCommand CurrentLoopCommand
	{
		get
		{
			return m_loopCommand;
		}
		set
		{
			m_loopCommand = value;
		}
	}

	public int LoopsRemaining
	{
		get
		{
			return m_loopsRemaining;
		}
		set
		{
			m_loopsRemaining = value;
		}
	}

	public bool RunPuppyAllowed
	{
		get
		{
			return m_runPuppyAllowed;
		}
		set
		{
			m_runPuppyAllowed = value;
		}
	}

	public bool ProgramModificationAllowed
	{
		get
		{
			return m_programModificationAllowed;
		}
		set
		{
			m_programModificationAllowed = value;
			// Changing the flag reapplies interactability to the program's buttons at once.
			UpdateCommandsAllowed();
		}
	}

	public bool LoopButtonAllowed
	{
		get
		{
			return m_loopButtonAllowed;
		}
		set
		{
			m_loopButtonAllowed = value;
		}
	}

	public List<Command> CommandsAllowed
	{
		get
		{
			return m_commandsAllowed;
		}
		set
		{
			m_commandsAllowed = value;
			// Null allows every palette command. An empty list disables all of them. The setter
			// reapplies this to the buttons immediately.
			UpdateCommandsAllowed();
		}
	}

	public bool WaitingOnExternalCommand
	{
		get
		{
			return m_waitingOnExternalCommand;
		}
		set
		{
			m_waitingOnExternalCommand = value;
		}
	}

	public Transform PuppyTransform
	{
		get
		{
			return m_puppyTransform;
		}
	}

	public Puppy Puppy
	{
		get
		{
			return m_puppy;
		}
	}

	public float BackgroundWidth
	{
		get
		{
			return m_backgroundWidth;
		}
	}

	public float BackgroundHeight
	{
		get
		{
			return m_backgroundHeight;
		}
	}

	public float GridCellWidth
	{
		get
		{
			return m_gridCellWidth;
		}
	}

	public float GridCellHeight
	{
		get
		{
			return m_gridCellHeight;
		}
	}

	/// <summary>
	/// Precondition: at least one loop bracket exists, otherwise the list indexer throws.
	/// </summary>
	public LoopCommand LoopCommand
	{
		get
		{
			return m_loopCommands[0];
		}
	}

	public RectTransform Finger
	{
		get
		{
			return m_finger;
		}
	}

	public bool IsExecuting
	{
		get
		{
			return m_isExecuting;
		}
		set
		{
			// While a program runs, the trash button is disabled and the footer stops receiving
			// pointer events, so the program cannot be edited mid-run.
			m_isExecuting = value;
			m_trashButton.interactable = !m_isExecuting;
			m_footerCanvasGroup.blocksRaycasts = !m_isExecuting;
		}
	}

	/// <summary>
	/// Visible width in scroll-space units, matched to the fixed visible height through the screen
	/// aspect ratio cached in Awake.
	/// </summary>
	private float ScrollRectWidth
	{
		get
		{
			return BaseCameraHeight * m_aspectRatio;
		}
	}

	public List<CommandButton> CommandList
	{
		get
		{
			return m_commandList;
		}
	}

	private void Awake()
	{
		// Cached once. A later change of screen size is not picked up.
		m_aspectRatio = (float)Screen.width / (float)Screen.height;
		m_backButton.onClick.AddListener(OnBackButtonClicked);
		m_optionsButton.onClick.AddListener(OnOptionsClicked);
		m_trashButton.onClick.AddListener(OnTrashClicked);
		m_puppyActionButton.onClick.AddListener(OnPuppyClicked);
		m_commandListButton.onClick.AddListener(OnCommandListClicked);
		m_cameraButton.onClick.AddListener(OnCameraButtonClicked);
		m_loopButton.onClick.AddListener(OnLoopClicked);
		// The highlight component lives on the overlay that SetActiveCommand moves over the
		// running command.
		m_currentCommandHighlight = m_currentCommandOverlay.GetComponent<CurrentCommandHighlight>();
		m_loopPrefab = (GameObject)Resources.Load("LoopCommand");
		// The serialized empty-command template is destroyed. Generated blank objects take its
		// role below.
		UnityEngine.Object.Destroy(m_emptyCommand.gameObject);
		int childCount = m_programBarSlots.childCount;
		RectTransform[] slotTransforms = new RectTransform[childCount];
		// Creates one blank placeholder per child of the slots transform, parented under the
		// program grid, and records each slot transform.
		for (int i = 0; i < childCount; i++)
		{
			slotTransforms[i] = (RectTransform)m_programBarSlots.GetChild(i);
			m_emptyCommands[i] = new GameObject("EmptyCommand" + i).AddComponent<RectTransform>();
			m_emptyCommands[i].parent = m_programBarGrid.transform;
		}
		// Shared with every LoopCommand through a static, so brackets can position themselves over
		// program slots.
		LoopCommand.SlotRectTransforms = slotTransforms;
	}

	/// <summary>
	/// Runs on each activation. It resets the execution state, loads the level text, and builds the
	/// level either immediately or once the named asset batch finishes loading.
	/// </summary>
	private void OnEnable()
	{
		DisableCommandListButton();
		Input.multiTouchEnabled = false;
		m_executionCount = 0;
		IsExecuting = false;
		WaitingOnExternalCommand = false;
		// The back button and level number are shown only for tutorial levels.
		m_backButton.gameObject.SetActive(TutorialLevel != -1);
		m_levelNumberContainer.SetActive(TutorialLevel != -1);
		// Displayed one-based: TutorialLevel 0 shows "1".
		m_levelNumberTextField.text = (TutorialLevel + 1).ToString();
		m_scrollTransform.anchoredPosition = new Vector3(0f, -0f, 0f);
		m_scrollTransform.localScale = new Vector3(1.25f, 1.25f, 1.25f);
		m_loopImage.sprite = m_loopOffSprite;
		TextAsset textAsset;
		if (TutorialLevel == -1)
		{
			// Built from zero-based chapter and page indices; chapter 2, page 3 loads
			// "xml/programming_level_c2_p3".
			textAsset = (Resources.Load("xml/programming_level_c" + ChapterManager.Instance.SelectedChapterIndex + "_p" + ChapterManager.Instance.SelectedPageIndex) as TextAsset);
		}
		else
		{
			textAsset = (Resources.Load("xml/programming_tutorial_" + TutorialLevel) as TextAsset);
		}
		// MiniJSON yields Hashtables and ArrayLists, and numbers arrive as double, which is why
		// the level fields are cast through (double) before narrowing.
		Hashtable levelHashtable = (Hashtable)MiniJSON.jsonDecode(textAsset.text);
		Resources.UnloadAsset(textAsset);
		m_loadBatch = levelHashtable.GetStringValue("loadBatch", string.Empty);
		// When a batch is named, a loading panel is shown, and level building waits for the batch
		// callback. OnLoadBatchComplete removes the panel again.
		if (m_loadBatch != string.Empty)
		{
			PanelManager.Instance.AddPanel("LoadingPanel");
			AssetManager.LoadBatch(m_loadBatch, delegate
			{
				OnLoadBatchComplete(levelHashtable);
			});
		}
		else
		{
			OnLoadBatchComplete(levelHashtable);
		}
		if (GameStateManager.Instance.HasBeatenGame)
		{
			CharmManager.Instance.SetCharmValue("LOOP", 1f);
		}
		// Resets to "everything allowed". The tutorial later narrows this.
		CommandsAllowed = null;
		// These four subscriptions are removed again at the end of OnDisable.
		ProgrammingTutorial.TutorialFinishEvent += OnTutorialFinish;
		GameStateManager.GamePause += OnGamePause;
		GameStateManager.GameUnpause += OnGameUnpause;
		LoopCommand.DeleteEvent += OnLoopDeleteClicked;
		GoogleAnalyticsV4.instance.LogScreen("Puppy Programming Screen");
	}

	/// <summary>
	/// Builds the whole level from the decoded data. The numeric fields and the backgrounds,
	/// layers, gameObjects, images, cells and validCommands lists are required; a missing one
	/// throws on cast or access.
	/// </summary>
	private void OnLoadBatchComplete(Hashtable levelHashtable)
	{
		ArrayList backgrounds = (ArrayList)levelHashtable["backgrounds"];
		m_backgroundWidth = 0f;
		Vector2 backgroundPosition = Vector2.zero;
		// Backgrounds are laid left to right from the origin, anchored and pivoted bottom-left.
		// With widths 2048 and 1024, the second sits at x = 2048, and m_backgroundWidth ends at
		// 3072. The height is taken from the last one.
		for (int i = 0; i < backgrounds.Count; i++)
		{
			string filename = (string)backgrounds[i];
			GameImage gameImage = GameImage.CreateImage(filename);
			RectTransform rectTransform = gameImage.GetComponent<RectTransform>();
			rectTransform.anchorMin = Vector2.zero;
			rectTransform.anchorMax = Vector2.zero;
			rectTransform.pivot = Vector2.zero;
			rectTransform.SetParent(m_scrollTransform);
			rectTransform.localScale = Vector3.one;
			rectTransform.localPosition = Vector3.zero;
			rectTransform.anchoredPosition = backgroundPosition;
			// Moving each background to the first child keeps it behind the layers and everything
			// else added to the scroll transform.
			rectTransform.SetAsFirstSibling();
			backgroundPosition.x += gameImage.Width;
			m_backgroundWidth += gameImage.Width;
			m_backgroundHeight = gameImage.Height;
		}
		ArrayList layers = (ArrayList)levelHashtable["layers"];
		// Each layer is an empty child named from the data. AddTransformToLayer finds layers by
		// that name, and list order sets drawing order among them.
		for (int i = 0; i < layers.Count; i++)
		{
			GameObject layerObject = new GameObject((string)layers[i]);
			layerObject.transform.SetParent(m_scrollTransform);
			layerObject.transform.localPosition = Vector3.zero;
			layerObject.transform.localScale = Vector3.one;
		}
		m_gridCellWidth = (float)(double)levelHashtable["gridWidth"];
		m_gridCellHeight = (float)(double)levelHashtable["gridHeight"];
		m_gridStartWorldX = (float)(double)levelHashtable["gridStartWorldX"];
		m_gridStartWorldY = (float)(double)levelHashtable["gridStartWorldY"];
		// Cell coordinates of the puppy's starting position, used after the puppy is spawned
		// below.
		IntVector2 puppyStartPos = new IntVector2((int)(double)levelHashtable["puppyStartCellX"], (int)(double)levelHashtable["puppyStartCellY"]);
		ArrayList gameObjectList = (ArrayList)levelHashtable["gameObjects"];
		for (int i = 0; i < gameObjectList.Count; i++)
		{
			Hashtable objectData = (Hashtable)gameObjectList[i];
			string objectFilename = (string)objectData["filename"];
			float x = (float)(double)objectData["x"];
			float y = (float)(double)objectData["y"];
			string objectLayer = objectData.GetStringValue("layer", string.Empty);
			InstantiateGameObject(objectFilename, x, y, objectLayer);
		}
		ArrayList imageList = (ArrayList)levelHashtable["images"];
		for (int i = 0; i < imageList.Count; i++)
		{
			Hashtable imageData = (Hashtable)imageList[i];
			string imageFilename = (string)imageData["filename"];
			float imageX = (float)(double)imageData["x"];
			float imageY = (float)(double)imageData["y"];
			string imageLayer = imageData.GetStringValue("layer", string.Empty);
			GameImage image = CreateGameImage(imageFilename, new Vector2(imageX, imageY), imageLayer);
			// Decorative images get a CanvasGroup that does not block raycasts, so taps and drags
			// pass through them.
			CanvasGroup canvasGroup = image.gameObject.AddComponent<CanvasGroup>();
			canvasGroup.blocksRaycasts = false;
		}
		ArrayList cellDataList = (ArrayList)levelHashtable["cells"];
		int count = cellDataList.Count;
		List<Cell> cells = new List<Cell>(count);
		int maxCellX = 0;
		int maxCellY = 0;
		for (int i = 0; i < count; i++)
		{
			Hashtable cellData = (Hashtable)cellDataList[i];
			// Enum.Parse throws for a type name that CellType does not define.
			CellType cellType = (CellType)Enum.Parse(typeof(CellType), (string)cellData["type"]);
			IntVector2 cellPosition = new IntVector2((int)(double)cellData["x"], (int)(double)cellData["y"]);
			Vector2 worldPosition = GetWorldPositionFromGrid(cellPosition);
			string cellLayer = cellData.GetStringValue("layer", string.Empty);
			string tutorial = null;
			if (cellData.Contains("tutorial"))
			{
				tutorial = (string)cellData["tutorial"];
			}
			bool hasGoal = false;
			if (cellData.Contains("hasGoal"))
			{
				hasGoal = (bool)cellData["hasGoal"];
			}
			GameObject star = null;
			if (cellData.Contains("hasStar") && (bool)cellData["hasStar"])
			{
				// A star is placed at a fixed offset from the cell's world position, on the cell's
				// layer, and handed to the Cell.
				Vector3 position = worldPosition;
				position.x -= 24f;
				position.y += 105f;
				star = InstantiateGameObject("StarCollectible", position.x, position.y, cellLayer);
			}
			string layerSwitch = cellData.GetStringValue("layerSwitch", string.Empty);
			Hashtable metaData = null;
			if (cellData.ContainsKey("metaData"))
			{
				metaData = (Hashtable)cellData["metaData"];
			}
			// The optional per-cell object is placed at the cell's world position. Dynamic command
			// objects receive the cell's metaData and grid position, and pushable objects receive
			// their grid coordinates.
			string cellObjectName = cellData.GetStringValue("gameObject", null);
			GameObject cellObject = null;
			if (cellObjectName != null)
			{
				cellObject = InstantiateGameObject(cellObjectName, worldPosition.x, worldPosition.y, cellLayer);
				DynamicCommandObject dynamicCommandObject = cellObject.GetComponent<DynamicCommandObject>();
				if (dynamicCommandObject != null)
				{
					dynamicCommandObject.MetaData = metaData;
					dynamicCommandObject.GridPosition = new Vector2(cellPosition.x, cellPosition.y);
				}
				PushableObject pushableObject = cellObject.GetComponent<PushableObject>();
				if (pushableObject != null)
				{
					pushableObject.GridCoords = new Vector2(cellPosition.x, cellPosition.y);
				}
			}
			cells.Add(new Cell(cellType, cellPosition, tutorial, hasGoal, star, layerSwitch, cellObject));
			// The largest coordinates seen decide the grid size below.
			if (cellPosition.x > maxCellX)
			{
				maxCellX = cellPosition.x;
			}
			if (cellPosition.y > maxCellY)
			{
				maxCellY = cellPosition.y;
			}
		}
		// Every coordinate is first filled with an Empty cell, so lookups inside the bounds never
		// hit null. Cells at (0,0) and (3,1) give a 2 × 4 grid, with six Empty cells left. When
		// two cells share a coordinate, the later one wins.
		m_cellGrid = new Cell[maxCellY + 1, maxCellX + 1];
		for (int y = 0; y < m_cellGrid.GetLength(0); y++)
		{
			for (int x = 0; x < m_cellGrid.GetLength(1); x++)
			{
				m_cellGrid[y, x] = new Cell(CellType.Empty, new IntVector2(x, y), null, false, null, string.Empty, null);
			}
		}
		IntVector2 firstFocusCell = new IntVector2(-1, -1);
		for (int i = 0; i < cells.Count; i++)
		{
			Cell cell = cells[i];
			m_cellGrid[cell.Position.y, cell.Position.x] = cell;
			// A goal cell gets a marker image: a Bark cell uses its own image with a raised
			// offset, any other uses a lowered one. The pivot is bottom-centre. With several goal
			// cells, m_goalImage and firstFocusCell end on the last one.
			if (cell.HasGoal)
			{
				Vector2 goalOffset = Vector2.zero;
				float goalScale = 1f;
				if (cell.CellType == CellType.Bark)
				{
					m_goalImage = GameImage.CreateImage("ppBark");
					goalOffset.y = 90f;
					goalScale = 1f;
				}
				else
				{
					m_goalImage = GameImage.CreateImage("ppGoal");
					goalOffset.y = -39f;
				}
				RectTransform goalTransform = m_goalImage.GetComponent<RectTransform>();
				goalTransform.anchorMin = Vector2.zero;
				goalTransform.anchorMax = Vector2.zero;
				goalTransform.pivot = new Vector2(0.5f, 0f);
				goalTransform.SetParent(m_scrollTransform);
				goalTransform.localScale = Vector3.one * goalScale;
				goalTransform.localPosition = Vector3.zero;
				goalTransform.anchoredPosition = GetWorldPositionFromGrid(cell.Position) + goalOffset;
				// Chapter index 0 and tutorial levels put the goal on the Foreground layer; other
				// chapters use Background.
				if (ChapterManager.Instance.SelectedChapterIndex == 0 || TutorialLevel != -1)
				{
					AddTransformToLayer(goalTransform, "Foreground");
				}
				else
				{
					AddTransformToLayer(goalTransform, "Background");
				}
				firstFocusCell = cell.Position;
			}
		}
		// With no goal cell, the opening view frames the highest coordinates found instead.
		if (firstFocusCell.x == -1)
		{
			firstFocusCell.x = maxCellX;
			firstFocusCell.y = maxCellY;
		}
		m_commandButtons = new List<CommandButton>();
		ArrayList validCommands = (ArrayList)levelHashtable["validCommands"];
		// Palette buttons are created in validCommands order. An unknown command name throws in
		// Enum.Parse.
		for (int i = 0; i < validCommands.Count; i++)
		{
			Command command = (Command)Enum.Parse(typeof(Command), (string)validCommands[i]);
			CommandButton commandButton = CommandButton.CreateButton(command);
			commandButton.transform.SetParent(m_commandBarTransform, false);
			m_commandButtons.Add(commandButton);
		}
		m_commandsToIntroduce = new List<Command>();
		// Optional list of commands the tutorial steps through in ShowNextTutorialCommand. Without
		// it, nothing is introduced.
		if (levelHashtable.ContainsKey("commandsToIntroduce"))
		{
			ArrayList commandsToIntroduce = (ArrayList)levelHashtable["commandsToIntroduce"];
			for (int i = 0; i < commandsToIntroduce.Count; i++)
			{
				Command command = (Command)Enum.Parse(typeof(Command), (string)commandsToIntroduce[i]);
				m_commandsToIntroduce.Add(command);
			}
		}
		// Looping defaults to allowed when the level does not say otherwise.
		bool allowLooping = levelHashtable.GetBoolValue("allowLooping", true);
		m_loopButton.gameObject.SetActive(allowLooping);
		LayoutRebuilder.MarkLayoutForRebuild(m_commandBarTransform as RectTransform);
		// Drag and slot subscriptions, removed in OnDisable.
		CommandButton.BeginDragEvent += OnBeginCommandButtonDrag;
		CommandButton.EndDragEvent += OnEndCommandButtonDrag;
		CommandButton.DraggedOffEvent += OnCommandDraggedOff;
		CommandButton.ClickedEvent += OnCommandClicked;
		CommandSlot.CommandDragEnterEvent += OnCommandDragEnter;
		CommandSlot.CommandSetEvent += OnSlotCommandSet;
		GameObject puppyPrefab = (GameObject)Resources.Load("Puppy");
		GameObject puppyObject = (GameObject)UnityEngine.Object.Instantiate(puppyPrefab);
		m_puppy = puppyObject.GetComponent<Puppy>();
		Puppy.GridPosition = puppyStartPos;
		Puppy.Animator.SetBool("isInGameplay", false);
		m_puppyTransform = puppyObject.GetComponent<RectTransform>();
		m_puppyTransform.SetParent(m_scrollTransform);
		m_puppyTransform.localScale = Vector3.one;
		m_puppyTransform.localPosition = Vector3.zero;
		m_puppyTransform.anchoredPosition = GetWorldPositionFromGrid(Puppy.GridPosition);
		// The puppy gets its own Button, so tapping it runs the program just like the puppy action
		// button.
		Button button = m_puppyTransform.gameObject.AddComponent<Button>();
		button.transition = Selectable.Transition.None;
		button.onClick.AddListener(OnPuppyClicked);
		// Being first child puts the highlight under everything else. HideCommandHighlight uses
		// the same move.
		m_currentCommandOverlay.SetAsFirstSibling();
		// Jumps the view to the focus cell at once; zero duration means no tween.
		FocusCameraOnGridCell(firstFocusCell, 0f);
		var fingerPrefab = Resources.Load("AnimatedFinger") as GameObject;
		// The tutorial pointer is a child of this panel, not of the scrolling content, and starts
		// hidden.
		m_finger = ((GameObject)UnityEngine.Object.Instantiate(fingerPrefab)).GetComponent<RectTransform>();
		m_finger.SetParent(transform);
		m_finger.localPosition = Vector3.zero;
		m_finger.localScale = Vector3.one;
		m_finger.gameObject.SetActive(false);
		m_hasFirstCommandBeenClicked = false;
		m_starsCollectedCount = 0;
		// Locks editing and camera drags until OnInitialCameraMoveComplete. The move itself starts
		// two seconds later, invoked by method name.
		IsExecuting = true;
		Invoke("StartInitialCameraMove", 2f);
		GARVETEC.InputManager.OnDrag += HandleOnDrag;
		GARVETEC.InputManager.OnTapDetected += HandleOnTapDetected;
		Debug.Log("go");
		PanelManager.Instance.RemovePanel("LoadingPanel");
		// An optional state name selects a chapter-specific ProgrammingState. Any other or missing
		// name leaves it null, and the plain camera pan to the puppy is used instead.
		string stateName = levelHashtable.GetStringValue("state", null);
		switch (stateName)
		{
		case "Ch3ProgrammingState":
			m_programmingState = new Ch3ProgrammingState(this);
			break;
		case "Ch4ProgrammingState":
			m_programmingState = new Ch4ProgrammingState(this);
			break;
		case "Ch5ProgrammingState":
			m_programmingState = new Ch5ProgrammingState(this);
			break;
		}
		if (TutorialLevel >= 0)
		{
			// Added only for tutorial levels and destroyed in OnDisable.
			m_techSpawner = gameObject.AddComponent<PuppyProgrammingTechSpawner>();
		}
	}

	/// <summary>
	/// Creates a picture whose anchor and pivot are both bottom-left, so position is its lower-left
	/// corner in scroll space. It is parented to the layer before scale and local position are
	/// reset, so they apply under the new parent.
	/// </summary>
	public GameImage CreateGameImage(string filename, Vector2 position, string layerName)
	{
		GameImage gameImage = GameImage.CreateImage(filename);
		RectTransform rectTransform = gameImage.GetComponent<RectTransform>();
		rectTransform.anchorMin = Vector2.zero;
		rectTransform.anchorMax = Vector2.zero;
		rectTransform.pivot = new Vector2(0f, 0f);
		AddTransformToLayer(rectTransform, layerName);
		rectTransform.localScale = Vector3.one;
		rectTransform.localPosition = Vector3.zero;
		rectTransform.anchoredPosition = position;
		return gameImage;
	}

	public Transform GetLayerByName(string layerName)
	{
		// Looks only at direct children of the scroll transform, which is where layers are
		// created.
		return m_scrollTransform.FindChild(layerName);
	}

	/// <summary>
	/// An unknown or empty layer name logs a message, and the transform goes onto the scroll
	/// transform itself instead.
	/// </summary>
	public void AddTransformToLayer(Transform transform, string layerName)
	{
		Transform layer = GetLayerByName(layerName);
		if (layer != null)
		{
			transform.SetParent(layer);
		}
		else
		{
			Debug.Log("Couldn't find layer: " + layerName);
			transform.SetParent(m_scrollTransform);
		}
	}

	/// <summary>
	/// Grid to scroll-space position: with start x 100 and cell width 150, column 3 maps to 100 + 3
	/// × 150 = 550. The same applies to y with the height.
	/// </summary>
	public Vector2 GetWorldPositionFromGrid(IntVector2 gridPosition)
	{
		return new Vector2(m_gridStartWorldX + (float)gridPosition.x * m_gridCellWidth, m_gridStartWorldY + (float)gridPosition.y * m_gridCellHeight);
	}

	/// <summary>
	/// Same mapping, but fractional grid positions map between cell positions.
	/// </summary>
	public Vector2 GetWorldPositionFromGrid(Vector2 gridPosition)
	{
		return new Vector2(m_gridStartWorldX + gridPosition.x * m_gridCellWidth, m_gridStartWorldY + gridPosition.y * m_gridCellHeight);
	}

	/// <summary>
	/// Loads the prefab from the game_objects resource folder. Only instances with a RectTransform
	/// are layered and positioned. Others stay unparented, and an error is logged only when a layer
	/// was requested.
	/// </summary>
	public GameObject InstantiateGameObject(string filename, float x, float y, string layerName)
	{
		GameObject prefab = (GameObject)Resources.Load("game_objects/" + filename);
		GameObject instance = (GameObject)UnityEngine.Object.Instantiate(prefab);
		RectTransform rectTransform = instance.GetComponent<RectTransform>();
		if (rectTransform != null)
		{
			AddTransformToLayer(rectTransform, layerName);
			rectTransform.localScale = Vector3.one;
			rectTransform.anchoredPosition3D = new Vector3(x, y, 0f);
		}
		else if (layerName != null && layerName != string.Empty)
		{
			Debug.LogError("GameObject " + filename + " does not have a RectTransform and could not be parented properly!");
		}
		return instance;
	}

	public void OnPuppyClicked()
	{
		OnPlayClicked();
	}

	/// <summary>
	/// After a 0.1 s wait and a further 0.1 s tween delay, the scale runs back and forth toward 0.9
	/// for up to 1000 one-second passes. The tween is kept so OnDisable can stop it.
	/// </summary>
	private IEnumerator StartGoalPulse(RectTransform goalTransform)
	{
		yield return new WaitForSeconds(0.1f);
		m_goalTween = goalTransform.ZKlocalScaleTo(new Vector3(0.9f, 0.9f, 0.9f), 1f).setEaseType(EaseType.Linear).setLoops(LoopType.PingPong, 1000, 0f)
			.setDelay(0.1f);
		m_goalTween.start();
	}

	private void HandleOnTapDetected(Vector3 position)
	{
		// Viewport y runs from 0 at the bottom of the screen to 1 at the top. Only taps above 0.28
		// make the following drags pan the camera.
		Vector3 viewportPosition = Camera.allCameras[0].ScreenToViewportPoint(position);
		m_allowPlayerDragging = (viewportPosition.y > 0.28f);
	}

	private void HandleOnDrag(Vector3 dragDelta)
	{
		// Drags only move the target position, clamped to the background. FixedUpdate eases the
		// real position toward it.
		if (!m_isPaused && !m_isExecuting && !m_draggingCommand && m_allowPlayerDragging && AllowCameraControl)
		{
			m_targetScrollTransformPosition.x += dragDelta.x;
			m_targetScrollTransformPosition.y += dragDelta.y;
			m_targetScrollTransformPosition = GetClampedBackgroundPosition(m_targetScrollTransformPosition);
		}
	}

	private void FixedUpdate()
	{
		if (!m_isPaused && m_allowPlayerDragging)
		{
			Vector3 anchoredPosition3D = m_scrollTransform.anchoredPosition3D;
			// Covers a quarter of the remaining gap each fixed step. A 200-unit gap shrinks to
			// 150, then 112.5, and so on.
			m_scrollTransform.anchoredPosition3D = Vector3.Lerp(anchoredPosition3D, m_targetScrollTransformPosition, CameraSlack);
		}
	}

	/// <summary>
	/// Called by name from Invoke in OnLoadBatchComplete. A state's introduction replaces the
	/// default two-second ease to the puppy's cell.
	/// </summary>
	private void StartInitialCameraMove()
	{
		if (m_programmingState != null)
		{
			m_programmingState.PlayIntroduction(delegate
			{
				OnInitialCameraMoveComplete(null);
			});
		}
		else
		{
			FocusCameraOnGridCell(Puppy.GridPosition, 2f, 0f, EaseType.QuadInOut, OnInitialCameraMoveComplete);
		}
	}

	private void OnInitialCameraMoveComplete(ITween<Vector2> tween)
	{
		// Ends the lock set at load, lets the puppy react to its starting cell, and only then
		// begins the tutorial.
		IsExecuting = false;
		Puppy.OnEnterCell();
		StartTutorial();
		if (InitialCameraMoveFinishEvent != null)
		{
			InitialCameraMoveFinishEvent();
		}
	}

	private void Update()
	{
	}

	/// <summary>
	/// Two passes. Palette buttons follow CommandsAllowed (null means all), and program buttons
	/// follow ProgramModificationAllowed. Null placeholders and destroyed buttons are skipped. Each
	/// button needs a CanvasGroup.
	/// </summary>
	public void UpdateCommandsAllowed()
	{
		if (m_commandButtons != null)
		{
			int count = m_commandButtons.Count;
			for (int i = 0; i < count; i++)
			{
				CommandButton commandButton = m_commandButtons[i];
				if (commandButton != null)
				{
					CanvasGroup canvasGroup = commandButton.GetComponent<CanvasGroup>();
					if (CommandsAllowed == null || CommandsAllowed.Contains(commandButton.Command))
					{
						canvasGroup.interactable = true;
						canvasGroup.blocksRaycasts = true;
					}
					else
					{
						canvasGroup.interactable = false;
						canvasGroup.blocksRaycasts = false;
					}
				}
			}
			count = m_commandList.Count;
			for (int j = 0; j < count; j++)
			{
				CommandButton commandButton = m_commandList[j];
				if (commandButton != null)
				{
					CanvasGroup canvasGroup = commandButton.GetComponent<CanvasGroup>();
					if (ProgramModificationAllowed)
					{
						canvasGroup.interactable = true;
						canvasGroup.blocksRaycasts = true;
					}
					else
					{
						canvasGroup.interactable = false;
						canvasGroup.blocksRaycasts = false;
					}
				}
			}
		}
	}

	public void FireFinishMovingEvent()
	{
		if (PuppyFinishMovingEvent != null)
		{
			PuppyFinishMovingEvent();
		}
	}

	private void StartTutorial()
	{
		m_currentTutorialCommand = 0;
		int chapterNumber = ChapterManager.Instance.SelectedChapterIndex + 1;
		int pageNumber = ChapterManager.Instance.SelectedPageIndex + 1;
		// The zero-based indices are made one-based, so this matches chapter index 0, page index 5
		// outside tutorial levels. That page hands control to ProgrammingTutorial, and the
		// introductions resume through OnTutorialFinish.
		if (TutorialLevel < 0 && chapterNumber == 1 && pageNumber == 6)
		{
			ProgrammingTutorial.Instance.StartTutorial();
		}
		else
		{
			// An empty allowed list disables every palette button while the introductions are
			// shown.
			CommandsAllowed = new List<Command>();
			ShowNextTutorialCommand();
		}
	}

	public void EnableCommandListButton()
	{
		m_commandListButton.interactable = true;
	}

	public void DisableCommandListButton()
	{
		m_commandListButton.interactable = false;
	}

	private void OnTutorialFinish()
	{
		ShowNextTutorialCommand();
	}

	private void ShowNextTutorialCommand()
	{
		// With nothing left to introduce, the pointer and popup are dismissed, and palette, camera
		// and command list button are all released.
		if (m_commandsToIntroduce == null || m_commandsToIntroduce.Count == 0 || m_currentTutorialCommand > m_commandsToIntroduce.Count - 1)
		{
			m_finger.gameObject.SetActive(false);
			if (m_lastTutorialPopupCharacter != null)
			{
				m_lastTutorialPopupCharacter.MoveCharacterOffScreen();
				m_lastTutorialPopupCharacter = null;
			}
			CommandsAllowed = null;
			AllowCameraControl = true;
			EnableCommandListButton();
		}
		else
		{
			Command command = m_commandsToIntroduce[m_currentTutorialCommand];
			CommandTutorialData commandTutorialData = GetCommandTutorialData(command);
			// The popup character is reused while consecutive commands share a character. A
			// different character sends the old one off and creates a new popup.
			if (m_lastTutorialPopupCharacter != null && m_lastTutorialPopupCharacter.CharacterName != commandTutorialData.Character)
			{
				m_lastTutorialPopupCharacter.MoveCharacterOffScreen();
				m_lastTutorialPopupCharacter = null;
			}
			if (m_lastTutorialPopupCharacter == null)
			{
				m_lastTutorialPopupCharacter = CharacterPopup.CreatePopup(m_popupTransform, commandTutorialData.Character, commandTutorialData.StringId, commandTutorialData.VoClipName, 1);
				m_lastTutorialPopupCharacter.MuteMoveOutDelay = true;
			}
			else
			{
				m_lastTutorialPopupCharacter.SayLine(commandTutorialData.StringId, commandTutorialData.VoClipName);
			}
			ShowFingerAtCommandButton(command);
			// Advanced before the wait, so the next call shows the following command. Camera
			// control stays off until the list is exhausted.
			m_currentTutorialCommand++;
			AudioClip audioClip = Resources.Load<AudioClip>("vo/" + commandTutorialData.VoClipName);
			AllowCameraControl = false;
			// The next introduction waits for the voice clip's length plus one second; a 3 s clip
			// gives 4 s.
			StartCoroutine(WaitForTutorialVo(audioClip.length + 1f));
		}
	}

	public void ShowFingerAtPuppy()
	{
		m_finger.gameObject.SetActive(true);
		// Identity rotation points the finger one way; the command and loop variants rotate it
		// 180° about z to point the other way.
		m_finger.localRotation = Quaternion.identity;
		m_finger.position = m_puppyTransform.position;
	}

	public void ShowFingerAtDeleteButton()
	{
		m_finger.gameObject.SetActive(true);
		m_finger.localRotation = Quaternion.identity;
		m_finger.position = m_trashButton.transform.position;
	}

	public void ShowFingerAtCommandButton(Command command)
	{
		CommandButton commandButton = GetCommandButton(command);
		m_finger.gameObject.SetActive(true);
		m_finger.localRotation = Quaternion.Euler(0f, 0f, 180f);
		m_finger.position = commandButton.transform.position;
	}

	public void ShowFingerAtLoopButton()
	{
		m_finger.gameObject.SetActive(true);
		m_finger.localRotation = Quaternion.Euler(0f, 0f, 180f);
		// Positions are world space; the loop variants lift the finger 0.25 units.
		m_finger.position = m_loopButton.transform.position + new Vector3(0f, 0.25f, 0f);
	}

	public void ShowFingerAtLoopNumber()
	{
		m_finger.gameObject.SetActive(true);
		m_finger.localRotation = Quaternion.Euler(0f, 0f, 180f);
		m_finger.position = m_loopCommands[0].LoopText.transform.position + new Vector3(0f, 0.25f, 0f);
	}

	public void ShowFingerAtNextOpenCommandSpace()
	{
		// The slot at index Count is the first one past the program, which requires fewer entries
		// than there are slot children.
		Vector3 position = m_programBarSlots.transform.GetChild(m_commandList.Count).position;
		m_finger.gameObject.SetActive(true);
		m_finger.localRotation = Quaternion.Euler(0f, 0f, 180f);
		m_finger.position = position;
	}

	public void HideFinger()
	{
		m_finger.gameObject.SetActive(false);
	}

	private IEnumerator WaitForTutorialVo(float durationSecs)
	{
		yield return new WaitForSeconds(durationSecs);
		ShowNextTutorialCommand();
	}

	public CommandTutorialData GetCommandTutorialData(Command command)
	{
		// Linear search. Returns null when no entry matches.
		int count = m_commandTutorialData.Length;
		for (int i = 0; i < count; i++)
		{
			CommandTutorialData commandTutorialData = m_commandTutorialData[i];
			if (commandTutorialData.Command == command)
			{
				return commandTutorialData;
			}
		}
		return null;
	}

	public CommandButton GetCommandButton(Command command)
	{
		// Returns the palette button currently holding that command, or null.
		int count = m_commandButtons.Count;
		for (int i = 0; i < count; i++)
		{
			CommandButton commandButton = m_commandButtons[i];
			if (commandButton.Command == command)
			{
				return commandButton;
			}
		}
		return null;
	}

	private void ShowPuppyFinger()
	{
	}

	/// <summary>
	/// Restores the permission flags first. ClearCommandList returns early when modification is
	/// disallowed, so the reset ensures the program and brackets are destroyed here.
	/// </summary>
	private void OnDisable()
	{
		Input.multiTouchEnabled = true;
		m_programModificationAllowed = true;
		m_loopButtonAllowed = true;
		m_runPuppyAllowed = true;
		CancelInvoke();
		GARVETEC.InputManager.OnDrag -= HandleOnDrag;
		GARVETEC.InputManager.OnTapDetected -= HandleOnTapDetected;
		CommandButton.BeginDragEvent -= OnBeginCommandButtonDrag;
		CommandButton.EndDragEvent -= OnEndCommandButtonDrag;
		CommandButton.DraggedOffEvent -= OnCommandDraggedOff;
		CommandButton.ClickedEvent -= OnCommandClicked;
		CommandSlot.CommandDragEnterEvent -= OnCommandDragEnter;
		CommandSlot.CommandSetEvent -= OnSlotCommandSet;
		ProgrammingTutorial.TutorialFinishEvent -= OnTutorialFinish;
		// Palette buttons and the whole scrolling level are destroyed immediately, so a following
		// OnEnable rebuilds them on empty parents.
		m_commandBarTransform.DestroyAllChildrenImmediate();
		ClearCommandList();
		UnityEngine.Object.Destroy(m_finger.gameObject);
		m_popupTransform.DestroyAllChildren();
		m_scrollTransform.DestroyAllChildrenImmediate();
		// Each running tween is stopped and its reference cleared, so the next level starts
		// without tweens on destroyed objects.
		if (Puppy.Tween != null)
		{
			if (Puppy.Tween.isRunning())
			{
				Puppy.Tween.stop();
			}
			Puppy.Tween = null;
		}
		if (m_scrollTween != null)
		{
			if (m_scrollTween.isRunning())
			{
				m_scrollTween.stop();
			}
			m_scrollTween = null;
		}
		if (m_goalTween != null)
		{
			if (m_goalTween.isRunning())
			{
				m_goalTween.stop();
			}
			m_goalTween = null;
		}
		if (m_processCommandListCoroutine != null)
		{
			StopCoroutine(m_processCommandListCoroutine);
		}
		if (m_goalAlphaOutTween != null)
		{
			if (m_goalAlphaOutTween.isRunning())
			{
				m_goalAlphaOutTween.stop();
			}
			m_goalAlphaOutTween = null;
		}
		if (m_goalScaleOutTween != null)
		{
			if (m_goalScaleOutTween.isRunning())
			{
				m_goalScaleOutTween.stop();
			}
			m_goalScaleOutTween = null;
		}
		m_cellGrid = null;
		m_programmingState = null;
		// Only a batch named by the level is unloaded.
		if (m_loadBatch != string.Empty)
		{
			AssetManager.UnloadBatch(m_loadBatch);
		}
		if (m_techSpawner != null)
		{
			UnityEngine.Object.Destroy(m_techSpawner);
			m_techSpawner = null;
		}
		StopAllCoroutines();
		GameStateManager.GamePause -= OnGamePause;
		GameStateManager.GameUnpause -= OnGameUnpause;
		LoopCommand.DeleteEvent -= OnLoopDeleteClicked;
	}

	/// <summary>
	/// Besides pausing child animations and the camera tween, m_isPaused blocks camera drags, the
	/// FixedUpdate easing and the start of command drags.
	/// </summary>
	private void OnGamePause()
	{
		GameObjectAnimationUtil.PauseAllChildAnimations(transform);
		if (m_scrollTween != null)
		{
			m_scrollTween.pause();
		}
		m_isPaused = true;
	}

	private void OnGameUnpause()
	{
		GameObjectAnimationUtil.ResumeAllChildAnimations(transform);
		if (m_scrollTween != null)
		{
			m_scrollTween.resume();
		}
		m_isPaused = false;
	}

	public void ClearCommandList()
	{
		// Nothing is cleared while modification is disallowed.
		if (!ProgramModificationAllowed)
		{
			return;
		}
		// Program buttons are destroyed back to front, skipping null placeholders, then every loop
		// bracket is destroyed and forgotten.
		for (int i = m_commandList.Count - 1; i >= 0; i--)
		{
			if (m_commandList[i] != null)
			{
				UnityEngine.Object.Destroy(m_commandList[i].gameObject);
			}
		}
		m_commandList.Clear();
		for (int i = 0; i < m_loopCommands.Count; i++)
		{
			UnityEngine.Object.Destroy(m_loopCommands[i].gameObject);
		}
		m_loopCommands.Clear();
	}

	private void OnBackButtonClicked()
	{
		VoManager.Instance.StopAllVo();
		// The voice lines stop first; the panel switch and cluebook tab happen inside the
		// transition callback.
		TransitionPanel.DoTransition(delegate
		{
			PanelManager.Instance.SwitchPanel(gameObject, "ChapterSelectPanel");
			CluebookPanel.ShowCluebookAtProgrammingTab();
		});
	}

	private void OnOptionsClicked()
	{
		GameStateManager.Instance.Save();
		PanelManager.Instance.AddPanel("GameOptionsPanel");
	}

	private void OnCommandListClicked()
	{
		PanelManager.Instance.AddPanel("ProgrammingCommandsPanel");
	}

	private void OnCameraButtonClicked()
	{
		StartCoroutine(SaveToCameraRoll());
	}

	/// <summary>
	/// Waits for the end of the frame before capturing, and one more frame before showing the
	/// flash, counting the charm and saving the PNG from persistentDataPath.
	/// </summary>
	private IEnumerator SaveToCameraRoll()
	{
		yield return new WaitForEndOfFrame();
		ScreenshotUtils.CaptureScreenshot("screenshot.png");
		yield return new WaitForEndOfFrame();
		CameraFlashPanel.Display();
		CharmManager.Instance.IncrementCharmValue("SNAP_SHOT_ARTIST", 1f);
		GARVETEC.F84SaveToCameraRoll.SavePNGToCameraRoll(Application.persistentDataPath + "/screenshot.png");
	}

	/// <summary>
	/// A drag that starts in the palette takes the button itself. A new copy takes its place,
	/// sibling index and raycast/interactable state, so the palette looks unchanged. The dragged
	/// button moves to the program grid, keeping its world position. The grid layout is disabled
	/// until UpdateListDisplay re-enables it.
	/// </summary>
	public void OnBeginCommandButtonDrag(CommandButton commandButton)
	{
		if (m_isPaused)
		{
			return;
		}
		if (commandButton.IsInCommandBar)
		{
			commandButton.IsInCommandBar = false;
			m_programBarGrid.enabled = false;
			CommandButton copy = CommandButton.CreateButton(commandButton.Command);
			m_commandButtons.Remove(commandButton);
			m_commandButtons.Add(copy);
			copy.transform.SetParent(m_commandBarTransform, false);
			copy.transform.localPosition = commandButton.transform.localPosition;
			copy.transform.SetSiblingIndex(commandButton.transform.GetSiblingIndex());
			CanvasGroup canvasGroup = commandButton.GetComponent<CanvasGroup>();
			CanvasGroup copyCanvasGroup = copy.GetComponent<CanvasGroup>();
			copyCanvasGroup.blocksRaycasts = canvasGroup.blocksRaycasts;
			copyCanvasGroup.interactable = canvasGroup.interactable;
			commandButton.transform.SetParent(m_programBarGrid.transform, true);
			commandButton.transform.SetAsLastSibling();
			m_draggedButton = commandButton;
		}
		else
		{
			commandButton.transform.SetAsLastSibling();
		}
		m_draggingCommand = true;
		// Raycasts are turned off on the dragged button and on every program button, so the slot
		// under the pointer receives the drop.
		commandButton.BlocksRaycasts = false;
		if (!ProgramModificationAllowed)
		{
			return;
		}
		for (int i = 0; i < m_commandList.Count; i++)
		{
			if (m_commandList[i] != null)
			{
				m_commandList[i].BlocksRaycasts = false;
			}
		}
	}

	/// <summary>
	/// Undoes the raycast change made at drag start. It runs on every drag end, and also when a
	/// full program rejects a drop.
	/// </summary>
	public void OnEndCommandButtonDrag(CommandButton commandButton)
	{
		m_draggedButton = null;
		if (!ProgramModificationAllowed)
		{
			return;
		}
		for (int i = 0; i < m_commandList.Count; i++)
		{
			if (m_commandList[i] != null)
			{
				m_commandList[i].BlocksRaycasts = true;
			}
		}
	}

	private void OnCommandDraggedOff(CommandButton commandButton)
	{
		// Removing the entry shifts every bracket's range. When a bracket loses its only command,
		// a null placeholder goes back at that index, so the now-empty bracket keeps a slot. The
		// button is destroyed whether or not it was in the program.
		int index = m_commandList.IndexOf(commandButton);
		if (index > -1)
		{
			m_commandList.RemoveAt(index);
			for (int i = 0; i < m_loopCommands.Count; i++)
			{
				int commandCount = m_loopCommands[i].CommandCount;
				m_loopCommands[i].RemoveCommandAtIndex(index);
				if (commandCount == 1 && m_loopCommands[i].CommandCount == 0)
				{
					m_commandList.Insert(index, null);
					break;
				}
			}
		}
		UnityEngine.Object.Destroy(commandButton.gameObject);
		CollapseList();
		UpdateListDisplay();
		m_draggingCommand = false;
	}

	public void OnCommandDragEnter(int index, CommandButton commandButton)
	{
	}

	/// <summary>
	/// A palette click appends the button itself to the program if there is room, and a copy
	/// replaces it in the palette. With MaxCommandCount entries already, the click does nothing.
	/// </summary>
	public void OnCommandClicked(CommandButton commandButton)
	{
		if (m_commandList.Count < MaxCommandCount)
		{
			CommandButton copy = CommandButton.CreateButton(commandButton.Command);
			copy.transform.SetParent(m_commandBarTransform, false);
			copy.transform.localPosition = commandButton.transform.localPosition;
			copy.transform.SetSiblingIndex(commandButton.transform.GetSiblingIndex());
			commandButton.transform.SetParent(m_programBarGrid.transform, true);
			commandButton.transform.SetAsLastSibling();
			m_commandList.Add(commandButton);
			if (AddCommandEvent != null)
			{
				AddCommandEvent(commandButton.Command);
			}
			commandButton.transform.localScale = Vector3.one;
			commandButton.IsInCommandBar = false;
			commandButton.IsInSlot = true;
			m_commandButtons.Remove(commandButton);
			m_commandButtons.Add(copy);
			CollapseList();
			UpdateListDisplay();
			AudioManager.Instance.PlaySfx("ui_click_1", 1f);
		}
	}

	/// <summary>
	/// Handles a drop on slot dropIndex for a button moved within the program or brought from the
	/// palette, then fixes the affected loop ranges.
	/// </summary>
	public void OnSlotCommandSet(int dropIndex, CommandButton commandButton)
	{
		m_draggingCommand = false;
		int oldIndex = m_commandList.IndexOf(commandButton);
		LoopCommand loopCommandAtIndex;
		if (oldIndex > -1)
		{
			// Dropping on its own slot only redraws.
			if (oldIndex == dropIndex)
			{
				UpdateListDisplay();
				return;
			}
			m_commandList.RemoveAt(oldIndex);
			bool placeholderRestored = false;
			for (int i = 0; i < m_loopCommands.Count; i++)
			{
				loopCommandAtIndex = m_loopCommands[i];
				int commandCount = m_loopCommands[i].CommandCount;
				m_loopCommands[i].RemoveCommandAtIndex(oldIndex);
				if (commandCount == 1 && m_loopCommands[i].CommandCount == 0)
				{
					placeholderRestored = true;
					m_commandList.Insert(oldIndex, null);
					break;
				}
			}
			// Without a restored placeholder, removing an earlier entry shifts later ones left: in
			// [A,B,C,D], moving A to slot 3 removes it, dropIndex becomes 2, and the result is
			// [B,C,A,D].
			if (!placeholderRestored && oldIndex < dropIndex)
			{
				dropIndex--;
			}
		}
		else if (m_commandList.Count >= MaxCommandCount)
		{
			loopCommandAtIndex = GetLoopCommandAtIndex(dropIndex);
			if (loopCommandAtIndex == null || loopCommandAtIndex.StartIndex != dropIndex || loopCommandAtIndex.CommandCount != 0)
			{
				OnEndCommandButtonDrag(commandButton);
				UnityEngine.Object.Destroy(commandButton.gameObject);
				return;
			}
		}
		// Dropping beyond the end appends without touching loop ranges.
		if (dropIndex >= m_commandList.Count)
		{
			m_commandList.Add(commandButton);
			if (AddCommandEvent != null)
			{
				AddCommandEvent(commandButton.Command);
			}
		}
		else
		{
			m_commandList.Insert(dropIndex, commandButton);
			bool placeholderSwapped = false;
			// An empty bracket starting at dropIndex takes the command: the displaced placeholder,
			// now at dropIndex + 1, is removed. Brackets checked before that swap shift by one;
			// after it, later ones are left unchanged.
			for (int j = 0; j < m_loopCommands.Count; j++)
			{
				loopCommandAtIndex = m_loopCommands[j];
				if (m_loopCommands[j].StartIndex == dropIndex && m_loopCommands[j].CommandCount == 0)
				{
					placeholderSwapped = true;
					m_commandList.RemoveAt(dropIndex + 1);
					m_loopCommands[j].InsertCommandAtIndex(dropIndex);
				}
				else if (!placeholderSwapped)
				{
					m_loopCommands[j].InsertCommandAtIndex(dropIndex);
				}
			}
			if (AddCommandEvent != null)
			{
				AddCommandEvent(commandButton.Command);
			}
		}
		if (commandButton != null)
		{
			commandButton.transform.localScale = Vector3.one;
		}
		CollapseList();
		UpdateListDisplay();
		// Only the first placement of the level takes this branch.
		if (!m_hasFirstCommandBeenClicked)
		{
			m_hasFirstCommandBeenClicked = true;
			ShowPuppyFinger();
		}
	}

	public void OnCommandError()
	{
		// The highlight is marked as an error and a negative sound plays.
		if (m_currentCommandHighlight == null)
		{
			return;
		}
		m_currentCommandHighlight.SetError();
		AudioManager.Instance.PlaySfx("puppy_negative", 1f);
	}

	public void CollapseList()
	{
	}

	public void UpdateListDisplay()
	{
		Debug.Log("UpdateListDisplay");
		// Grid children are reordered to match the list. A null entry moves the blank placeholder
		// with the same index there, so the layout leaves that slot empty.
		for (int i = 0; i < m_commandList.Count; i++)
		{
			if (m_commandList[i] == null)
			{
				m_emptyCommands[i].SetSiblingIndex(i);
			}
			else
			{
				m_commandList[i].RectTransform.SetSiblingIndex(i);
			}
		}
		// Re-enables the grid disabled at drag start and rebuilds its layout, then reapplies
		// interactability.
		m_programBarGrid.enabled = true;
		LayoutRebuilder.MarkLayoutForRebuild(m_programBarGrid.transform as RectTransform);
		UpdateCommandsAllowed();
	}

	private void OnPlayClicked()
	{
		if (RunPuppyAllowed)
		{
			RunCommands();
		}
	}

	public void RunCommands()
	{
		Debug.Log("RunCommands() " + m_isExecuting);
		// Calls made while a program runs are ignored.
		if (!m_isExecuting)
		{
			IsExecuting = true;
			m_processCommandListCoroutine = StartCoroutine(ProcessCommandList());
			if (PlayClickEvent != null)
			{
				PlayClickEvent();
			}
		}
	}

	private void OnTrashClicked()
	{
		if (!m_isExecuting)
		{
			ClearCommandList();
		}
	}

	public LoopCommand GetLoopCommandAtIndex(int index)
	{
		for (int i = 0; i < m_loopCommands.Count; i++)
		{
			LoopCommand loopCommand = m_loopCommands[i];
			// A bracket covers StartIndex to StartIndex + CommandCount − 1. Start 2 with 3
			// commands covers 2..4, and an empty bracket covers only its placeholder at
			// StartIndex. The first match in bracket order is returned.
			int lastIndex = (loopCommand.CommandCount == 0) ? loopCommand.StartIndex : (loopCommand.StartIndex + loopCommand.CommandCount - 1);
			if (index >= loopCommand.StartIndex && index <= lastIndex)
			{
				return loopCommand;
			}
		}
		return null;
	}

	/// <summary>
	/// Advances the program counter. Stepping one past the end of the current bracket with repeats
	/// left jumps back to its start and uses one repeat. Entering a different bracket sets repeats
	/// to LoopCount − 1. For a bracket at 1 covering 2 commands with LoopCount 3 in a 4-entry
	/// program, the indices run 0,1,2,1,2,1,2,3.
	/// </summary>
	public int IncrementProcessCommandList(int i)
	{
		i++;
		if (m_loopCommand != null && m_loopsRemaining > 0 && i == m_loopCommand.StartIndex + m_loopCommand.CommandCount)
		{
			i -= m_loopCommand.CommandCount;
			m_loopsRemaining--;
		}
		LoopCommand loopCommandAtIndex = GetLoopCommandAtIndex(i);
		if (loopCommandAtIndex != m_loopCommand)
		{
			m_loopCommand = loopCommandAtIndex;
			m_loopsRemaining = ((m_loopCommand != null) ? (m_loopCommand.LoopCount - 1) : 0);
		}
		return i;
	}

	private IEnumerator ProcessCommandList()
	{
		// A bracket starting at index 0 is entered before the first command, because
		// IncrementProcessCommandList only sets up brackets it steps into.
		CurrentLoopCommand = GetLoopCommandAtIndex(0);
		LoopsRemaining = ((CurrentLoopCommand != null) ? (CurrentLoopCommand.LoopCount - 1) : 0);
		int i = 0;
		while (i < CommandList.Count)
		{
			// Null placeholders are stepped over. Once IsExecuting turns false, for example
			// through TriggerSuccess, the remaining entries are walked without running.
			if (!(CommandList[i] == null) && IsExecuting)
			{
				Puppy.State = new PuppyStates.ProcessCommandState(Puppy, CommandList[i].Command, i);
				// Checked each frame, so a command ends only when the puppy is ready and no
				// external wait is pending.
				while (!Puppy.ReadyToExecuteNextCommand || WaitingOnExternalCommand)
				{
					yield return null;
				}
			}
			i = IncrementProcessCommandList(i);
		}
		// The finish event fires only when no loop repeats are left.
		if (LoopsRemaining == 0)
		{
			FireFinishMovingEvent();
		}
		IsExecuting = false;
		HideCommandHighlight();
	}

	/// <summary>
	/// Scans column x downward from row y, including y. It returns the row just above the first
	/// occupied cell, or 0 if none is occupied: from y = 5 with row 2 occupied, it returns 3. x and
	/// y must lie inside the grid.
	/// </summary>
	public int GetNearestGroundIndex(int x, int y)
	{
		for (int i = y; i > -1; i--)
		{
			Cell cell = m_cellGrid[i, x];
			if (cell.IsOccupied())
			{
				return i + 1;
			}
		}
		return 0;
	}

	/// <summary>
	/// Clears any error state, puts the overlay over the button and lifts it above its siblings so
	/// it shows. A caller that yields on this waits 0.1 s.
	/// </summary>
	public IEnumerator SetActiveCommand(CommandButton commandButton)
	{
		m_currentCommandHighlight.SetDefault();
		m_currentCommandOverlay.position = commandButton.RectTransform.position;
		m_currentCommandOverlay.SetAsLastSibling();
		yield return new WaitForSeconds(0.1f);
	}

	public void HideCommandHighlight()
	{
		m_currentCommandOverlay.SetAsFirstSibling();
	}

	public void TriggerSuccess()
	{
		Debug.Log("GOAL!!");
		// Setting this false makes ProcessCommandList skip the remaining commands.
		IsExecuting = false;
		// Normal levels open the recap, after 1 s for chapter index 0 and after 3 s with a
		// celebration otherwise. Tutorial levels celebrate, save completion at once and return to
		// the cluebook after 3 s. All of these use Invoke by name, which OnDisable cancels.
		if (TutorialLevel == -1)
		{
			if (ChapterManager.Instance.SelectedChapterIndex == 0)
			{
				Invoke("DisplayRecap", 1f);
			}
			else
			{
				Invoke("DisplayRecap", 3f);
				Puppy.Animator.SetTrigger("celebration");
			}
		}
		else
		{
			Invoke("ReturnToCluebook", 3f);
			Puppy.Animator.SetTrigger("celebration");
			GameStateManager.Instance.SetPuppyTutorialLevelComplete(TutorialLevel);
			GameStateManager.Instance.Save();
		}
		AudioManager.Instance.PlaySfx("sfx_fanfare_stinger_1", 1f);
	}

	private void ReturnToCluebook()
	{
		TransitionPanel.DoTransition(delegate
		{
			GameStateManager.Instance.Save();
			PanelManager.Instance.SwitchPanel(gameObject, "ChapterSelectPanel");
			PanelManager.Instance.AddPanel("CluebookPanel");
		});
	}

	public void DismissGoalIcon()
	{
		// Fades and enlarges the goal over 0.3 s. The reference is cleared, so a second call does
		// nothing. The tweens are kept for OnDisable.
		if (m_goalImage != null)
		{
			m_goalAlphaOutTween = m_goalImage.Image.ZKalphaTo(0f, 0.3f);
			m_goalAlphaOutTween.start();
			m_goalScaleOutTween = m_goalImage.gameObject.transform.ZKlocalScaleTo(Vector3.one * 1.25f, 0.3f);
			m_goalScaleOutTween.start();
			m_goalImage = null;
		}
	}

	private void DisplayRecap()
	{
		// Stars are credited only in normal levels; tutorial levels report 0.
		ProgrammingRecapPanel.Display((TutorialLevel == -1) ? m_starsCollectedCount : 0);
		PanelManager.Instance.RemovePanel(gameObject);
	}

	/// <summary>
	/// Keeps the scaled background covering the view. x stays between −(width × scale − visible
	/// width) and 0, and y between the matching height bound and 15. A 3072-wide background at
	/// scale 1.25 with 1365.3 visible gives a minimum x of −(3840 − 1365.3) ≈ −2474.7.
	/// </summary>
	private Vector2 GetClampedBackgroundPosition(Vector2 newPosition)
	{
		Vector2 localScale = m_scrollTransform.localScale;
		float minX = 0f - (m_backgroundWidth * localScale.x - ScrollRectWidth);
		float minY = 0f - (m_backgroundHeight * localScale.y - ScrollRectHeight);
		if (newPosition.x < minX)
		{
			newPosition.x = minX;
		}
		else if (newPosition.x > 0f)
		{
			newPosition.x = 0f;
		}
		if (newPosition.y < minY)
		{
			newPosition.y = minY;
		}
		else if (newPosition.y > CameraClampVerticalPadding)
		{
			newPosition.y = CameraClampVerticalPadding;
		}
		return newPosition;
	}

	public void FocusCameraOnGridCell(IntVector2 gridCell, float duration, Action<ITween<Vector2>> onComplete = null)
	{
		FocusCameraOnGridCell(gridCell, duration, 0f, EaseType.Linear, onComplete);
	}

	/// <summary>
	/// Puts the cell's horizontal position at the centre of the view: start x 100, width 150,
	/// column 3 at scale 1.25 with 1365.3 visible gives −687.5 + 682.7 ≈ −4.8, before clamping.
	/// Vertically it offsets by whole scaled rows from the grid origin only.
	/// </summary>
	public void FocusCameraOnGridCell(IntVector2 gridCell, float duration, float delay, EaseType easeType, Action<ITween<Vector2>> onComplete = null)
	{
		float x = -(m_gridStartWorldX + (float)gridCell.x * m_gridCellWidth) * m_scrollTransform.localScale.x + 0.5f * ScrollRectWidth;
		float y = -(float)gridCell.y * m_gridCellHeight * m_scrollTransform.localScale.y;
		Vector2 anchoredPosition = new Vector2(x, y);
		anchoredPosition = GetClampedBackgroundPosition(anchoredPosition);
		// The target is updated too, so FixedUpdate's easing does not pull the view back after the
		// move.
		m_targetScrollTransformPosition = anchoredPosition;
		if (duration > 0f)
		{
			m_scrollTween = m_scrollTransform.ZKanchoredPositionTo(anchoredPosition, duration).setEaseType(easeType).setCompletionHandler(onComplete);
			if (delay > 0f)
			{
				m_scrollTween.setDelay(delay);
			}
			m_scrollTween.start();
		}
		else
		{
			// Zero duration jumps at once, and onComplete is not called.
			m_scrollTransform.anchoredPosition = anchoredPosition;
		}
	}

	public void OnLoopClicked()
	{
		if (LoopButtonAllowed)
		{
			InvokeLoopBrackets();
		}
	}

	public void InvokeLoopBrackets()
	{
		// Adds an empty bracket at the end of the program as a null placeholder, which uses one of
		// the MaxCommandCount entries. The bracket is placed under the footer, and the loop icon
		// switches to its on sprite.
		if (m_commandList.Count < MaxCommandCount)
		{
			m_loopImage.sprite = m_loopOnSprite;
			GameObject loopObject = (GameObject)UnityEngine.Object.Instantiate(m_loopPrefab);
			loopObject.transform.SetParent(m_footerCanvasGroup.transform);
			m_loopCommands.Add(loopObject.GetComponent<LoopCommand>());
			m_commandList.Add(null);
		}
	}

	public void OnLoopDeleteClicked(LoopCommand loopCommand)
	{
		// An empty bracket gives up its placeholder, and every bracket's range, this one's
		// included, shifts down past it. A bracket with commands only loses the bracket; its
		// commands stay in the program.
		if (loopCommand.CommandCount == 0)
		{
			m_commandList.RemoveAt(loopCommand.StartIndex);
			for (int i = 0; i < m_loopCommands.Count; i++)
			{
				m_loopCommands[i].RemoveCommandAtIndex(loopCommand.StartIndex);
			}
		}
		m_loopCommands.Remove(loopCommand);
		UnityEngine.Object.Destroy(loopCommand.gameObject);
		UpdateListDisplay();
	}
}
