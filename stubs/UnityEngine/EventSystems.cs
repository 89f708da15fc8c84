// Plain stand-in for the Unity engine: UnityEngine.EventSystems (event system, pointer events, handler
// interfaces, ExecuteEvents). Input reaches it from the Player, which sends the pointer events.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		public bool IsActive()
		{
			return isActiveAndEnabled;
		}
	}

	public abstract class BaseRaycaster : UIBehaviour
	{
	}

	public class EventSystem : UIBehaviour
	{
		private static List<EventSystem> s_systems = new List<EventSystem>();
		private GameObject m_selected;

		public static EventSystem current
		{
			get { return s_systems.Count > 0 ? s_systems[0] : null; }
		}

		public GameObject currentSelectedGameObject
		{
			get { return m_selected; }
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			// Only the field changes in this stub; Unity also sends the deselect event to the old
			// selection and the select event to the new one.
			m_selected = selected;
		}

		private void OnEnable()
		{
			s_systems.Add(this);
		}

		private void OnDisable()
		{
			s_systems.Remove(this);
		}
	}

	public class BaseEventData
	{
		/// <summary>
		/// The event system passed in is dropped; in Unity the event data keeps it and exposes the
		/// selected object and the current input module through it.
		/// </summary>
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	public class PointerEventData : BaseEventData
	{
		public Vector2 position;
		public Vector2 delta;
		public Vector2 pressPosition;
		public GameObject pointerPress;
		public GameObject pointerDrag;

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}
	}

	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, d) => h.OnPointerEnter((PointerEventData)d);
		public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown((PointerEventData)d);
		public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp((PointerEventData)d);
		public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick((PointerEventData)d);
		public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, d) => h.OnBeginDrag((PointerEventData)d);
		public static EventFunction<IDragHandler> dragHandler { get; } = (h, d) => h.OnDrag((PointerEventData)d);
		public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, d) => h.OnEndDrag((PointerEventData)d);
		public static EventFunction<IDropHandler> dropHandler { get; } = (h, d) => h.OnDrop((PointerEventData)d);

		// The components of target that take T: enabled behaviours of an active object, or other components.
		private static List<T> Handlers<T>(GameObject target)
		{
			List<T> handlers = new List<T>();
			if (target == null)
			{
				return handlers;
			}
			foreach (Component component in target.GetComponents<Component>())
			{
				Behaviour behaviour = component as Behaviour;
				if (component is T && (behaviour == null ? target.activeInHierarchy : behaviour.isActiveAndEnabled))
				{
					handlers.Add((T)(object)component);
				}
			}
			return handlers;
		}

		// Calls functor on every handler of target; an exception in one is logged, as the engine does.
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			List<T> handlers = Handlers<T>(target);
			foreach (T handler in handlers)
			{
				try
				{
					functor(handler, eventData);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			return handlers.Count > 0;
		}

		// The nearest of root and its parents that takes T, or null.
		public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
		{
			for (Transform t = root == null ? null : root.transform; t != null; t = t.parent)
			{
				if (Handlers<T>(t.gameObject).Count > 0)
				{
					return t.gameObject;
				}
			}
			return null;
		}

		// Sends the event to the nearest of root and its parents that takes it; returns that object or null.
		public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
		{
			GameObject handler = GetEventHandler<T>(root);
			Execute(handler, eventData, callbackFunction);
			return handler;
		}
	}
}
