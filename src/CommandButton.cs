/// <summary>
/// A draggable command icon that follows the pointer across the canvas and reports begin-drag,
/// end-drag, drop-miss and click through static events. During a drag it publishes itself in
/// s_buttonBeingDragged, which CommandSlot reads on pointer enter and clears on drop. Unity
/// delivers OnDrop before OnEndDrag. So when OnEndDrag runs, a non-null s_buttonBeingDragged means
/// no slot accepted the button, and DraggedOffEvent fires.
/// </summary>
public class CommandButton : UnityEngine.MonoBehaviour, UnityEngine.EventSystems.IBeginDragHandler, UnityEngine.EventSystems.IEventSystemHandler, UnityEngine.EventSystems.IDragHandler, UnityEngine.EventSystems.IEndDragHandler, UnityEngine.EventSystems.IPointerClickHandler {
    public static System.Action<CommandButton> BeginDragEvent;
    public static System.Action<CommandButton> EndDragEvent;
    public static System.Action<CommandButton> DraggedOffEvent;
    public static System.Action<CommandButton> ClickedEvent;
    /// <summary>
    /// Shared drag state: set at drag start, cleared by a slot's OnDrop or at drag end.
    /// </summary>
    private static CommandButton s_buttonBeingDragged;
    [UnityEngine.SerializeField]
    private UnityEngine.UI.Image m_image;
    private Command m_command;
    private UnityEngine.UI.Button m_button;
    private UnityEngine.CanvasGroup m_canvasGroup;
    private UnityEngine.RectTransform m_rectTransform;
    private bool m_isInSlot;
    private UnityEngine.Canvas m_canvas;
    /// <summary>
    /// Clicks raise ClickedEvent only while this is true.
    /// </summary>
    private bool m_isInCommandBar = true;

    public static CommandButton ButtonBeingDragged {
        get { return s_buttonBeingDragged; }
        set { s_buttonBeingDragged = value; }
    }
    public Command Command {
        get { return m_command; }
        set { m_command = value; }
    }
    public UnityEngine.RectTransform RectTransform {
        get { return m_rectTransform; }
    }
    public bool IsInCommandBar {
        get { return m_isInCommandBar; }
        set { m_isInCommandBar = value; }
    }
    public bool IsInSlot {
        get { return m_isInSlot; }
        set { m_isInSlot = value; }
    }
    public UnityEngine.UI.Image Image {
        get { return m_image; }
    }
    public bool BlocksRaycasts {
        // Turning raycast blocking off on the CanvasGroup lets pointer events pass through the
        // dragged button to slots underneath.
        set { m_canvasGroup.blocksRaycasts = value; }
    }

    public static CommandButton CreateButton(Command command) {
        UnityEngine.GameObject prefab = (UnityEngine.GameObject)UnityEngine.Resources.Load("Command");
        UnityEngine.GameObject buttonObject = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(prefab);
        // The icon name is "command" followed by the enum value's name, so a value named X loads
        // "commandX".
        GameImage icon = GameImage.CreateImage("command" + command.ToString());
        // Passing false keeps the icon's local layout instead of preserving its world position.
        icon.gameObject.transform.SetParent(buttonObject.transform, false);
        icon.gameObject.transform.localScale = UnityEngine.Vector3.one;
        CommandButton button = buttonObject.GetComponent<CommandButton>();
        button.Command = command;
        return button;
    }

    private void Awake() {
        m_button = GetComponent<UnityEngine.UI.Button>();
        m_canvasGroup = GetComponent<UnityEngine.CanvasGroup>();
        m_rectTransform = GetComponent<UnityEngine.RectTransform>();
        // Finds the object named "Canvas"; its camera and transform drive the drag position math.
        m_canvas = UnityEngine.GameObject.Find("Canvas").GetComponent<UnityEngine.Canvas>();
    }

    void UnityEngine.EventSystems.IBeginDragHandler.OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData) {
        s_buttonBeingDragged = this;
        if (BeginDragEvent != null) {
            BeginDragEvent(this);
        }
        AudioManager.Instance.PlaySfx("ui_click_1", 1f);
    }

    void UnityEngine.EventSystems.IDragHandler.OnDrag(UnityEngine.EventSystems.PointerEventData eventData) {
        UnityEngine.Vector2 localPoint;
        // The mouse position is converted into the canvas's local space and back to world space,
        // so the button tracks the pointer under the canvas camera.
        UnityEngine.RectTransformUtility.ScreenPointToLocalPointInRectangle(m_canvas.transform as UnityEngine.RectTransform, (UnityEngine.Vector2)UnityEngine.Input.mousePosition, m_canvas.worldCamera, out localPoint);
        transform.position = m_canvas.transform.TransformPoint((UnityEngine.Vector3)localPoint);
    }

    void UnityEngine.EventSystems.IEndDragHandler.OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData) {
        UnityEngine.Debug.Log("CommandButton.OnEndDrag");
        EndDragEvent(this);
        // Still set only if no slot's OnDrop cleared it, which means the button was dropped
        // outside any slot.
        if (s_buttonBeingDragged != null) {
            DraggedOffEvent(s_buttonBeingDragged);
        }
        s_buttonBeingDragged = null;
        AudioManager.Instance.PlaySfx("ui_click_1", 1f);
    }

    void UnityEngine.EventSystems.IPointerClickHandler.OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData) {
        // Clicks on buttons outside the command bar are ignored.
        if (m_isInCommandBar && ClickedEvent != null) {
            ClickedEvent(this);
        }
    }
}
