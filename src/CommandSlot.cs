/// <summary>
/// A drop target in the program area, identified by m_index. It reads
/// CommandButton.ButtonBeingDragged to report a dragged button hovering over it or dropped on it,
/// then tracks that button's IsInSlot flag. Clearing the shared drag reference on drop is what
/// tells CommandButton.OnEndDrag that the drop was accepted.
/// </summary>
public class CommandSlot : UnityEngine.MonoBehaviour, UnityEngine.EventSystems.IEventSystemHandler, UnityEngine.EventSystems.IDropHandler, UnityEngine.EventSystems.IPointerEnterHandler {
    public static System.Action<int, CommandButton> CommandSetEvent;
    public static System.Action<int, CommandButton> CommandDragEnterEvent;
    [UnityEngine.SerializeField]
    private int m_index;

    public int Index {
        get { return m_index; }
        set { m_index = value; }
    }

    private void Awake() {
    }

    void UnityEngine.EventSystems.IPointerEnterHandler.OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData) {
        if (CommandButton.ButtonBeingDragged != null) {
            // A button already in a slot skips the drag-enter event on the first slot it enters;
            // resetting IsInSlot to false lets later slots report it.
            if (!CommandButton.ButtonBeingDragged.IsInSlot && CommandDragEnterEvent != null) {
                CommandDragEnterEvent(m_index, CommandButton.ButtonBeingDragged);
            }
            CommandButton.ButtonBeingDragged.IsInSlot = false;
        }
    }

    void UnityEngine.EventSystems.IDropHandler.OnDrop(UnityEngine.EventSystems.PointerEventData eventData) {
        if (CommandButton.ButtonBeingDragged == null) {
            return;
        }
        UnityEngine.Debug.Log("CommandSlot.OnDrop " + eventData);
        if (CommandSetEvent != null) {
            CommandSetEvent(m_index, CommandButton.ButtonBeingDragged);
        }
        // Marking the button and clearing the shared reference stops its OnEndDrag from raising
        // DraggedOffEvent.
        CommandButton.ButtonBeingDragged.IsInSlot = true;
        CommandButton.ButtonBeingDragged = null;
    }
}
