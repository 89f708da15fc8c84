/// <summary>
/// A resizable loop bracket drawn over a run of program slots, starting at m_startIndex and
/// covering m_commandCount commands. Two drag handles resize it by hit-testing the shared slot
/// rectangles under the mouse. InsertCommandAtIndex and RemoveCommandAtIndex keep the range aligned
/// as commands are added to or removed from the program list. Every change to the range ends in
/// UpdateDisplay, which recomputes position and width. The loop count cycles from 1 to 3, and
/// deletion is reported through DeleteEvent.
/// </summary>
public class LoopCommand : UnityEngine.MonoBehaviour {
    /// <summary>
    /// Layout numbers used by UpdateDisplay: the x of the first cell, the fixed y, the spacing per
    /// cell, and the size of a single-cell bracket.
    /// </summary>
    private const float StartX = -331.2f;
    private const float StartY = 118.2f;
    private const float SpaceBetweenCells = 95f;
    private const float BaseWidth = 126f;
    private const float BaseHeight = 162f;
    [UnityEngine.SerializeField]
    private UIDragHandler m_leftUIDragHandler;
    [UnityEngine.SerializeField]
    private UIDragHandler m_rightUIDragHandler;
    [UnityEngine.SerializeField]
    private UnityEngine.UI.Button m_loopCountButton;
    [UnityEngine.SerializeField]
    private UnityEngine.UI.Button m_deleteButton;
    [UnityEngine.SerializeField]
    private UnityEngine.UI.Text m_loopText;

    public static System.Action<LoopCommand> DeleteEvent;
    /// <summary>
    /// Static rectangles for the program slots, shared by every loop; they must be assigned before
    /// a handle is dragged, and their order gives slot indices.
    /// </summary>
    private static UnityEngine.RectTransform[] s_slotRectTransforms;
    private UnityEngine.RectTransform m_rectTransform;
    private ProgrammingPanel m_programmingPanel;
    private UnityEngine.Canvas m_canvas;
    private int m_startIndex;
    private int m_commandCount;
    /// <summary>
    /// Index 0 is the left handle and 1 the right, matching the buttonID each handler reports.
    /// </summary>
    private UnityEngine.UI.Image[] m_buttonImages = new UnityEngine.UI.Image[2];
    private int m_loopCount = 1;
    /// <summary>
    /// -1 means no handle is held, 0 the left handle, 1 the right.
    /// </summary>
    private int m_dragStateIndex = -1;
    private bool m_loopButtonAllowed = true;
    private bool m_deleteButtonAllowed = true;

    public static UnityEngine.RectTransform[] SlotRectTransforms {
        get { return s_slotRectTransforms; }
        set { s_slotRectTransforms = value; }
    }
    public int LoopCount {
        get { return m_loopCount; }
    }
    public UnityEngine.UI.Text LoopText {
        get { return m_loopText; }
    }
    public int StartIndex {
        get { return m_startIndex; }
        set { m_startIndex = value; UpdateDisplay(); }
    }
    public int CommandCount {
        get { return m_commandCount; }
        set { m_commandCount = value; UpdateDisplay(); }
    }
    public bool LoopButtonAllowed {
        get { return m_loopButtonAllowed; }
        set { m_loopButtonAllowed = value; }
    }
    public bool DeleteButtonAllowed {
        get { return m_deleteButtonAllowed; }
        set { m_deleteButtonAllowed = value; }
    }

    private void Awake() {
        m_loopCountButton.onClick.AddListener(new UnityEngine.Events.UnityAction(OnLoopCountButtonClicked));
        m_deleteButton.onClick.AddListener(new UnityEngine.Events.UnityAction(OnDeleteButtonClicked));
        m_rectTransform = (UnityEngine.RectTransform)this.transform;
        m_programmingPanel = UnityEngine.Object.FindObjectOfType<ProgrammingPanel>();
        m_canvas = UnityEngine.GameObject.Find("Canvas").GetComponent<UnityEngine.Canvas>();
        m_buttonImages[0] = m_leftUIDragHandler.GetComponent<UnityEngine.UI.Image>();
        m_buttonImages[1] = m_rightUIDragHandler.GetComponent<UnityEngine.UI.Image>();
        m_leftUIDragHandler.gameObject.SetActive(false);
        m_rightUIDragHandler.gameObject.SetActive(false);
    }

    private void OnEnable() {
        m_leftUIDragHandler.PointerDownEvent += new System.Action<int>(OnPointerDown);
        m_leftUIDragHandler.PointerUpEvent += new System.Action<int>(OnPointerUp);
        m_leftUIDragHandler.BeginDragEvent += new System.Action<int>(OnBeginDrag);
        m_leftUIDragHandler.DragEvent += new System.Action<int>(OnDrag);
        m_leftUIDragHandler.EndDragEvent += new System.Action<int>(OnEndDrag);
        m_rightUIDragHandler.PointerDownEvent += new System.Action<int>(OnPointerDown);
        m_rightUIDragHandler.PointerUpEvent += new System.Action<int>(OnPointerUp);
        m_rightUIDragHandler.BeginDragEvent += new System.Action<int>(OnBeginDrag);
        m_rightUIDragHandler.DragEvent += new System.Action<int>(OnDrag);
        m_rightUIDragHandler.EndDragEvent += new System.Action<int>(OnEndDrag);
        // A newly enabled loop starts empty, positioned just after the last existing command.
        m_startIndex = m_programmingPanel.CommandList.Count;
        m_commandCount = 0;
        // UpdateDisplay is called by name after 0.01 s rather than directly.
        Invoke("UpdateDisplay", 0.01f);
    }

    private void OnDisable() {
        m_leftUIDragHandler.PointerDownEvent -= new System.Action<int>(OnPointerDown);
        m_leftUIDragHandler.PointerUpEvent -= new System.Action<int>(OnPointerUp);
        m_leftUIDragHandler.BeginDragEvent -= new System.Action<int>(OnBeginDrag);
        m_leftUIDragHandler.DragEvent -= new System.Action<int>(OnDrag);
        m_leftUIDragHandler.EndDragEvent -= new System.Action<int>(OnEndDrag);
        m_rightUIDragHandler.PointerDownEvent -= new System.Action<int>(OnPointerDown);
        m_rightUIDragHandler.PointerUpEvent -= new System.Action<int>(OnPointerUp);
        m_rightUIDragHandler.BeginDragEvent -= new System.Action<int>(OnBeginDrag);
        m_rightUIDragHandler.DragEvent -= new System.Action<int>(OnDrag);
        m_rightUIDragHandler.EndDragEvent -= new System.Action<int>(OnEndDrag);
    }

    private void OnPointerDown(int buttonID) {
        // Pressing and beginning a drag both grey the handle and record it; releasing or ending
        // the drag restores white and clears the record.
        m_buttonImages[buttonID].color = UnityEngine.Color.gray;
        m_dragStateIndex = buttonID;
    }

    private void OnPointerUp(int buttonID) {
        m_buttonImages[buttonID].color = UnityEngine.Color.white;
        m_dragStateIndex = -1;
    }

    private void OnBeginDrag(int buttonID) {
        m_buttonImages[buttonID].color = UnityEngine.Color.gray;
        m_dragStateIndex = buttonID;
    }

    private void OnDrag(int buttonID) {
        int slotCount = s_slotRectTransforms.Length;
        int listCount = m_programmingPanel.CommandList.Count;
        // With an empty command list the bracket cannot be resized.
        if (listCount <= 0) {
            return;
        }
        // Only the first slot under the mouse is used.
        for (int i = 0; i < slotCount; i++) {
            if (!UnityEngine.RectTransformUtility.RectangleContainsScreenPoint(s_slotRectTransforms[i], (UnityEngine.Vector2)UnityEngine.Input.mousePosition, m_canvas.worldCamera)) {
                continue;
            }
            int slot = i;
            // The left handle moves the start but keeps the end fixed, and cannot pass the last
            // covered index. With start 2 and count 3 (covering 2 to 4), dragging to slot 0 gives
            // start 0 and count 5; dragging to slot 6 clamps to 4 and gives count 1.
            if (m_dragStateIndex == 0) {
                int lastIndex = m_startIndex + m_commandCount - 1;
                if (slot > lastIndex) {
                    slot = lastIndex;
                }
                m_commandCount += m_startIndex - slot;
                m_startIndex = slot;
                UpdateDisplay();
            } else if (m_dragStateIndex == 1) {
                if (slot < m_startIndex) {
                    slot = m_startIndex;
                }
                if (slot >= listCount) {
                    slot = listCount - 1;
                }
                m_commandCount = slot - m_startIndex + 1;
                UpdateDisplay();
            }
            break;
        }
    }

    private void OnEndDrag(int buttonID) {
        m_buttonImages[buttonID].color = UnityEngine.Color.white;
        m_dragStateIndex = -1;
    }

    public void OnLoopCountButtonClicked() {
        if (LoopButtonAllowed) {
            IncrementLoop();
        }
    }

    public void IncrementLoop() {
        m_loopCount++;
        // The count cycles 1, 2, 3, then back to 1.
        if (m_loopCount == 4) {
            m_loopCount = 1;
        }
        m_loopText.text = m_loopCount.ToString();
    }

    private void OnDeleteButtonClicked() {
        if (DeleteButtonAllowed) {
            Delete();
        }
    }

    public void Delete() {
        // Removal is left to the event's listener; this method only raises it.
        if (DeleteEvent != null) {
            DeleteEvent(this);
        }
    }

    private void UpdateDisplay() {
        if (m_startIndex < 0) {
            UnityEngine.Debug.Log("Negative start index");
        }
        // An empty loop is still drawn one cell wide.
        int cellCount = (m_commandCount == 0) ? 1 : m_commandCount;
        float extraWidth = (cellCount - 1) * SpaceBetweenCells;
        // Zeroing localPosition clears z before anchoredPosition sets x and y.
        m_rectTransform.localPosition = UnityEngine.Vector3.zero;
        // The bracket is centered over its cells. With start 1 and count 3, extra width is 190, x
        // is -331.2 + 95 + 95 = -141.2 and width is 316.
        m_rectTransform.anchoredPosition = new UnityEngine.Vector2(StartX + m_startIndex * SpaceBetweenCells + extraWidth / 2f, StartY);
        m_rectTransform.sizeDelta = new UnityEngine.Vector2(BaseWidth + extraWidth, BaseHeight);
        m_rectTransform.localScale = UnityEngine.Vector3.one;
    }

    public void AddCommand() {
        m_commandCount++;
        UpdateDisplay();
    }

    private int LastCoveredIndex() {
        // For an empty loop the start itself counts as the last covered index, so inserting at the
        // start index grows the loop.
        return (m_commandCount == 0) ? m_startIndex : m_startIndex + m_commandCount - 1;
    }

    public void InsertCommandAtIndex(int index) {
        int lastIndex = LastCoveredIndex();
        // An insert inside the range widens it; one before the range shifts the start right. With
        // start 2 and count 2, inserting at 3 gives count 3, and inserting at 1 gives start 3.
        if (index >= m_startIndex && index <= lastIndex) {
            AddCommand();
        } else if (index < m_startIndex) {
            m_startIndex++;
            UpdateDisplay();
        }
    }

    /// <summary>
    /// A removal inside the range shrinks the count, never below zero; one before the range shifts
    /// the start left; one after the range changes nothing.
    /// </summary>
    public void RemoveCommandAtIndex(int index) {
        int lastIndex = LastCoveredIndex();
        if (index >= m_startIndex && index <= lastIndex) {
            m_commandCount--;
            if (m_commandCount < 0) {
                m_commandCount = 0;
            }
            UpdateDisplay();
        } else if (index < m_startIndex) {
            m_startIndex--;
            UpdateDisplay();
        }
    }
}
