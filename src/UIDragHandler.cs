/*
 * Forwards EventSystem pointer-down, pointer-up and drag callbacks as plain int events carrying
 * this handler's ID, so one listener can serve many handlers. The pointer event data is not passed
 * on.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIDragHandler : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// This value is passed to every event, so the listener can tell which handler fired.
    /// </summary>
    public int ID;

    public Action<int> PointerDownEvent;
    public Action<int> PointerUpEvent;
    public Action<int> BeginDragEvent;
    public Action<int> DragEvent;
    public Action<int> EndDragEvent;

    /// <summary>
    /// The handlers are explicit interface implementations, so only the EventSystem, through the
    /// interfaces, calls them. An event with no subscriber is skipped.
    /// </summary>
    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
        if (PointerDownEvent != null)
        {
            PointerDownEvent(ID);
        }
    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
    {
        if (PointerUpEvent != null)
        {
            PointerUpEvent(ID);
        }
    }

    void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
    {
        if (BeginDragEvent != null)
        {
            BeginDragEvent(ID);
        }
    }

    void IDragHandler.OnDrag(PointerEventData eventData)
    {
        if (DragEvent != null)
        {
            DragEvent(ID);
        }
    }

    void IEndDragHandler.OnEndDrag(PointerEventData eventData)
    {
        if (EndDragEvent != null)
        {
            EndDragEvent(ID);
        }
    }
}
