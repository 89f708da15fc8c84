/*
 * Plays a scripted demonstration of loops on the scene's ProgrammingPanel. After the panel's
 * initial camera move it locks the panel. It then runs a chain in which each step schedules the
 * next, through DelayedExecution delays or tween completion handlers: the loop brackets open, the
 * finger carries a Move and then a TurnAround command into loop slots 0 and 1, the loop count is
 * raised four times, and the program runs. When the puppy finishes moving, the panel's permissions
 * are restored and the command list is cleared. m_cursorTween and m_fingerDraggingGameObject are
 * shared by the steps, the pause handlers, Update and OnDisable.
 */
using UnityEngine;
using Prime31.ZestKit;
using System.Collections.Generic;

public class LoopTutorial : MonoBehaviour
{
    private ProgrammingPanel m_programmingPanel;
    private CharacterPopup m_characterPopup;
    /// <summary>
    /// Handle of the latest scheduled step. Each step overwrites it.
    /// </summary>
    DelayedExecution.WaitController m_waitController;
    /// <summary>
    /// The finger's current move. It is replaced at every drag step and paused or resumed with the
    /// game.
    /// </summary>
    private ITween<Vector3> m_cursorTween;
    /// <summary>
    /// While this is set, Update pins the button to the finger, which makes the drag visible.
    /// </summary>
    private GameObject m_fingerDraggingGameObject;
    
    void Start()
    {
        
    }
    
    void OnEnable()
    {
        m_programmingPanel = FindObjectOfType<ProgrammingPanel>();
        
        ProgrammingPanel.InitialCameraMoveFinishEvent += this.OnInitialCameraMoveComplete;
        GameStateManager.GamePause   += this.OnGamePause;
        GameStateManager.GameUnpause += this.OnGameUnpause;
    }
    
    void OnDisable()
    {
        ProgrammingPanel.InitialCameraMoveFinishEvent -= this.OnInitialCameraMoveComplete;
        // Removing a handler that was never added has no effect, so this covers a disable at any
        // step.
        ProgrammingPanel.PuppyFinishMovingEvent -= this.OnPuppyFinishMoving;

        GameStateManager.GamePause   -= this.OnGamePause;
        GameStateManager.GameUnpause -= this.OnGameUnpause;

        if ((m_cursorTween != null) && m_cursorTween.isRunning())
        {
            ZestKit.instance.removeTween(this.m_cursorTween);
            m_cursorTween = null;
        }

        if (m_fingerDraggingGameObject != null)
        {
            // A button the finger was still carrying is destroyed, since it was never dropped into
            // a slot.
            Destroy(m_fingerDraggingGameObject);
            m_fingerDraggingGameObject = null;
        }
    }
    
    void OnGamePause()
    {
        if (m_cursorTween != null)
        {
            m_cursorTween.pause();
        }
    }
    
    void OnGameUnpause()
    {
        if (m_cursorTween != null)
        {
            m_cursorTween.resume();
        }
    }
    
    void OnInitialCameraMoveComplete ()
    {
        m_characterPopup = CharacterPopup.CreatePopup(m_programmingPanel.PopupTransform, Character.CharacterName.Nancy, "LOOP_TUTORIAL_1", "nd_ch26_pp_01", -1);
        m_characterPopup.MuteMoveOutDelay = true;

        // Removed here so a later camera-move event cannot restart the tutorial during this
        // enable.
        ProgrammingPanel.InitialCameraMoveFinishEvent -= this.OnInitialCameraMoveComplete;
        // Activate after a delay
        m_waitController = DelayedExecution.DoSomethingLater(this.gameObject, OnTutorial1WaitElapse, 4);
        // Configure the programming panel
        m_programmingPanel.ProgramModificationAllowed = false;
        // Together with the lines around it, this locks editing, running, the loop button, the
        // command list and the camera. OnPuppyFinishMoving restores each of them.
        m_programmingPanel.RunPuppyAllowed = false;
        m_programmingPanel.LoopButtonAllowed = false;
        // An empty list is set here, and OnPuppyFinishMoving sets it back to null.
        m_programmingPanel.CommandsAllowed = new List<Command>();
        m_programmingPanel.AllowCameraControl = false;
        
        m_programmingPanel.ShowFingerAtLoopButton();
        m_programmingPanel.DisableCommandListButton();
    }
    
    void OnTutorial1WaitElapse()
    {
        // Second stage: 0.5 seconds after the 4-second wait, the brackets open with their own
        // delete and loop buttons locked, and the next step is scheduled 2 seconds later.
        m_waitController = DelayedExecution.DoSomethingLater(this.gameObject, delegate() {
            m_programmingPanel.InvokeLoopBrackets();
            m_programmingPanel.LoopCommand.DeleteButtonAllowed = false;
            m_programmingPanel.LoopCommand.LoopButtonAllowed = false;
            AudioManager.Instance.PlaySfx("ui_click_1", 1.0f);

            // Next part of the tut in a few seconds
            m_waitController = DelayedExecution.DoSomethingLater(this.gameObject, OnDragCommandsWaitElapse, 2f);
            // The popup leaves here. OnDragCommandsWaitElapse creates a new one.
            m_characterPopup.MoveCharacterOffScreen();
        }, 0.5f);
    }

    void OnDragCommandsWaitElapse()
    {
        m_characterPopup = CharacterPopup.CreatePopup(m_programmingPanel.PopupTransform, Character.CharacterName.Nancy, "LOOP_TUTORIAL_2", "nd_ch26_pp_02", 1);
        // Move the cursor
        this.m_cursorTween = m_programmingPanel.Finger.ZKpositionTo (m_programmingPanel.GetCommandButton(Command.Move).transform.position, 2f).setEaseType(Prime31.ZestKit.EaseType.QuadInOut);
        // The finger moves to the Move button over 2 seconds with QuadInOut easing, and the
        // completion handler continues the chain.
        this.m_cursorTween.setCompletionHandler(OnCursorMoveToMoveCommand);
        this.m_cursorTween.start();
    }
    
    void OnCursorMoveToMoveCommand(ITween<Vector3> tween)
    {
        // Add the move command to the panel
        m_programmingPanel.OnBeginCommandButtonDrag (m_programmingPanel.GetCommandButton(Command.Move));
        // The button read from DraggedButton after OnBeginCommandButtonDrag is stored so that
        // Update carries it with the finger.
        m_fingerDraggingGameObject = m_programmingPanel.DraggedButton.gameObject;
        m_programmingPanel.CollapseList();
        m_programmingPanel.UpdateListDisplay();
        
        // The next target is the loop's command at index 0, again over 2 seconds.
        this.m_cursorTween = m_programmingPanel.Finger.ZKpositionTo (m_programmingPanel.GetLoopCommandAtIndex(0).transform.position, 2f).setEaseType(Prime31.ZestKit.EaseType.QuadInOut);
        this.m_cursorTween.setCompletionHandler(OnCursorMoveToLoop1);
        this.m_cursorTween.start();
    }
    
    void OnCursorMoveToLoop1(ITween<Vector3> tween)
    {
        // Cleared first so Update stops moving the button. The lines below then drop it by hand:
        // into the program bar keeping its world position, drawn last, at unit scale, and set into
        // slot 0.
        m_fingerDraggingGameObject = null;
        m_programmingPanel.DraggedButton.IsInCommandBar = false;
        m_programmingPanel.DraggedButton.IsInSlot = true;
        m_programmingPanel.DraggedButton.transform.SetParent(m_programmingPanel.ProgramBar.transform, true);
        m_programmingPanel.DraggedButton.transform.SetAsLastSibling();
        m_programmingPanel.DraggedButton.transform.localScale = Vector3.one;
        m_programmingPanel.OnSlotCommandSet(0, m_programmingPanel.DraggedButton);
        m_programmingPanel.OnEndCommandButtonDrag(m_programmingPanel.DraggedButton);
            
        this.m_cursorTween = m_programmingPanel.Finger.ZKpositionTo (m_programmingPanel.GetCommandButton(Command.TurnAround).transform.position, 2f).setEaseType(Prime31.ZestKit.EaseType.QuadInOut);
        this.m_cursorTween.setCompletionHandler(OnCursorMoveToTurnAroundCommand);
        this.m_cursorTween.start();
    }
    
    void OnCursorMoveToTurnAroundCommand(ITween<Vector3> tween)
    {
        // Add the turn around command to the panel
        m_programmingPanel.OnBeginCommandButtonDrag (m_programmingPanel.GetCommandButton(Command.TurnAround));
        // Same carry as for Move, and the target below is again index 0.
        m_fingerDraggingGameObject = m_programmingPanel.DraggedButton.gameObject;
        
        this.m_cursorTween = m_programmingPanel.Finger.ZKpositionTo (m_programmingPanel.GetLoopCommandAtIndex(0).transform.position, 2f).setEaseType(Prime31.ZestKit.EaseType.QuadInOut);
        this.m_cursorTween.setCompletionHandler(OnCursorMoveToLoop2);
        this.m_cursorTween.start();
    }
    
    void OnCursorMoveToLoop2(ITween<Vector3> tween)
    {
        m_fingerDraggingGameObject = null;
        m_programmingPanel.DraggedButton.IsInCommandBar = false;
        m_programmingPanel.DraggedButton.IsInSlot = true;
        m_programmingPanel.DraggedButton.transform.SetParent(m_programmingPanel.ProgramBar.transform, true);
        m_programmingPanel.DraggedButton.transform.SetAsLastSibling();
        m_programmingPanel.DraggedButton.transform.localScale = Vector3.one;
        // This drop goes into slot 1, and only this drop calls AddCommand on the loop before
        // ending the drag.
        m_programmingPanel.OnSlotCommandSet(1, m_programmingPanel.DraggedButton);
        m_programmingPanel.LoopCommand.AddCommand();
        m_programmingPanel.OnEndCommandButtonDrag(m_programmingPanel.DraggedButton);
        
        // Called directly rather than by a tween, and the null argument is not read.
        OnInvokeLoopWaitElapse(null);
    }
    
    void OnInvokeLoopWaitElapse(ITween<Vector3> tween)
    {
        m_characterPopup = CharacterPopup.CreatePopup(m_programmingPanel.PopupTransform, Character.CharacterName.Nancy, "LOOP_TUTORIAL_3", "nd_ch26_pp_03", 1);
        m_characterPopup.MuteMoveOutDelay = true;
        // The loop's own buttons are locked again before the finger points at the loop number.
        m_programmingPanel.LoopCommand.DeleteButtonAllowed = false;
        m_programmingPanel.LoopCommand.LoopButtonAllowed = false;
        
        m_programmingPanel.ShowFingerAtLoopNumber();
        // Starts four IncrementLoop steps 1.25 seconds apart: the increments come at 1.25, 2.5,
        // 3.75 and 5 seconds, then the run prompt at 6.25 seconds. The count ends four above where
        // it started.
        m_waitController = DelayedExecution.DoSomethingLater(this.gameObject, OnWaitForLoop1Elapse, 1.25f);
    }
    
    void OnWaitForLoop1Elapse()
    {
        AudioManager.Instance.PlaySfx("ui_click_1", 1.0f);
        m_programmingPanel.LoopCommand.IncrementLoop();
        m_waitController = DelayedExecution.DoSomethingLater(this.gameObject, OnWaitForLoop2Elapse, 1.25f);
    }
    
    void OnWaitForLoop2Elapse()
    {
        AudioManager.Instance.PlaySfx("ui_click_1", 1.0f);
        m_programmingPanel.LoopCommand.IncrementLoop();
        m_waitController = DelayedExecution.DoSomethingLater(this.gameObject, OnWaitForLoop3Elapse, 1.25f);
    }
    
    void OnWaitForLoop3Elapse()
    {
        AudioManager.Instance.PlaySfx("ui_click_1", 1.0f);
        m_programmingPanel.LoopCommand.IncrementLoop();
        m_waitController = DelayedExecution.DoSomethingLater(this.gameObject, OnWaitForLoop4Elapse, 1.25f);
    }
    
    void OnWaitForLoop4Elapse()
    {
        AudioManager.Instance.PlaySfx("ui_click_1", 1.0f);
        m_programmingPanel.LoopCommand.IncrementLoop();
        m_waitController = DelayedExecution.DoSomethingLater(this.gameObject, OnWaitForLoopClickTutorialElapse, 1.25f);
    }
    
    void OnWaitForLoopClickTutorialElapse()
    {
        // Speaks through the popup made in OnInvokeLoopWaitElapse instead of creating another.
        m_characterPopup.SayLine("LOOP_TUTORIAL_4", "nd_ch26_pp_04");
        m_programmingPanel.ShowFingerAtPuppy();
        m_waitController = DelayedExecution.DoSomethingLater(this.gameObject, OnTutorial3WaitElapse, 4);
    }
    
    void OnTutorial3WaitElapse()
    {
        AudioManager.Instance.PlaySfx("ui_click_1", 1.0f);
        m_programmingPanel.HideFinger();
        // The handler is added only here, so restoring the panel waits for this run's puppy
        // movement.
        m_programmingPanel.RunCommands();
        m_characterPopup.MoveCharacterOffScreen();
        ProgrammingPanel.PuppyFinishMovingEvent += this.OnPuppyFinishMoving;
    }
    
    void OnPuppyFinishMoving()
    {
        // Removed first so the restore runs once.
        ProgrammingPanel.PuppyFinishMovingEvent -= this.OnPuppyFinishMoving;
        m_programmingPanel.LoopCommand.DeleteButtonAllowed = true;
        m_programmingPanel.LoopCommand.LoopButtonAllowed = true;
        m_programmingPanel.ProgramModificationAllowed = true;
        m_programmingPanel.LoopButtonAllowed = true;
        m_programmingPanel.RunPuppyAllowed = true;
        // null replaces the empty list set at the start.
        m_programmingPanel.CommandsAllowed = null;
        m_programmingPanel.AllowCameraControl = true;
        m_programmingPanel.ClearCommandList();
        m_programmingPanel.EnableCommandListButton();
        if (m_cursorTween != null)
        {
            if (m_cursorTween.isRunning())
            {
                m_cursorTween.stop (false);
            }
            m_cursorTween = null;
        }
    }
    
    void Update ()
    {
        // Each frame during a drag, the carried button takes the finger's world position, with its
        // scale held at one.
        if (m_fingerDraggingGameObject != null)
        {
            m_fingerDraggingGameObject.transform.position = m_programmingPanel.Finger.transform.position;
            m_fingerDraggingGameObject.transform.localScale = Vector3.one;
        }
    }
}
