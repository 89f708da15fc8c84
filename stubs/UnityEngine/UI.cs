// Plain stand-in for the Unity engine: UnityEngine.UI (graphics, buttons, input field, layout). Nothing
// is drawn; graphics keep their values, and a Button calls onClick on a pointer click.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		private Color m_color = Color.white;

		public virtual Color color
		{
			get { return m_color; }
			set { m_color = value; }
		}

		public virtual Material material { get; set; }

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		public virtual void SetNativeSize()
		{
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }

		public override void SetNativeSize()
		{
			if (sprite != null && rectTransform != null)
			{
				rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
			}
		}
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
	}

	public class Text : MaskableGraphic
	{
		private const float LineHeight = 20f;
		private string m_text = string.Empty;

		public string text
		{
			get { return m_text; }
			set { m_text = value ?? string.Empty; }
		}

		// No font here: one line height per line of text.
		public float preferredHeight
		{
			get { return m_text.Split('\n').Length * LineHeight; }
		}
	}

	public class Selectable : UIBehaviour, IPointerDownHandler
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }

		private bool m_interactable = true;

		public bool interactable
		{
			get { return m_interactable; }
			set { m_interactable = value; }
		}

		public Transition transition { get; set; } = Transition.ColorTint;

		public Image image
		{
			get { return GetComponent<Image>(); }
		}

		// Interactable itself and under no CanvasGroup that forbids interaction.
		public bool IsInteractable()
		{
			if (!m_interactable)
			{
				return false;
			}
			for (Transform t = transform; t != null; t = t.parent)
			{
				CanvasGroup group = t.GetComponent<CanvasGroup>();
				if (group != null && !group.interactable)
				{
					return false;
				}
			}
			return true;
		}

		// A press selects it, as the engine's event system does.
		public void OnPointerDown(PointerEventData eventData)
		{
			if (IsInteractable() && EventSystem.current != null)
			{
				EventSystem.current.SetSelectedGameObject(gameObject);
			}
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[System.Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		private ButtonClickedEvent m_onClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return m_onClick; }
			set { m_onClick = value; }
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (IsActive() && IsInteractable())
			{
				m_onClick.Invoke();
			}
		}
	}

	public class InputField : Selectable
	{
		public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
		public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }

		private string m_text = string.Empty;

		public string text
		{
			get { return m_text; }
			set { m_text = value ?? string.Empty; }
		}

		/// <summary>
		/// These settings are only stored: nothing is typed in or validated, unlike Unity's
		/// InputField, which filters input by them.
		/// </summary>
		public ContentType contentType { get; set; }
		public CharacterValidation characterValidation { get; set; }
		public TouchScreenKeyboardType keyboardType { get; set; }
		public bool shouldHideMobileInput { get; set; }
	}

	public abstract class LayoutGroup : UIBehaviour
	{
	}

	// No layout is computed here: children keep the positions they are given.
	public class GridLayoutGroup : LayoutGroup
	{
	}

	public static class LayoutRebuilder
	{
		/// <summary>
		/// This is empty, so nothing is rebuilt, whereas Unity recomputes the marked layout before
		/// the next frame is drawn.
		/// </summary>
		public static void MarkLayoutForRebuild(RectTransform rect)
		{
		}
	}

	public class GraphicRaycaster : BaseRaycaster
	{
	}
}
