/*
 * Lets a player drag a clue thumbnail out of its slot and drop it on a target spot. CreateButton
 * puts a holder object under the slot and the image under the holder. Dragging moves the image to
 * the drag parent and swaps in the full-size texture. A drop within 50 units of the target locks
 * it there, destroys the holder and raises OnClueButtonCompleted; any other drop puts the
 * thumbnail back in its holder.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ClueButton : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public delegate void ClueButtonHandler(ClueButton clueButton);
	public static event ClueButtonHandler OnClueButtonCompleted;
	
	private string m_id;
	private string m_thumbnailAssetName;
	private string m_imageAssetName;
	
	private float m_thumbSize;
	private float m_maxSize;
	
	private GameImage m_gameImage;
	
	private Transform m_defaultParent;
	private Transform m_dragParent;
	
	private Vector3 m_dragScale = Vector3.one;
	
	private Vector3 m_desiredPosition;
	
	/// <summary>
	/// Shared by every ClueButton, so only one button can be dragged at a time: a drag that starts
	/// while this is set is ignored, and OnDrag and OnEndDrag act only for the stored button.
	/// </summary>
	private static ClueButton m_currentlyDragging = null;
	
	#region Interface methods
	
	void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
	{
		if (m_currentlyDragging != null)
		{
			return;
		}
		
		// Set to new parent, make bigger
		transform.SetParent(m_dragParent);
		// Switches to the full image at native size, then caps it by m_maxSize; the thumbnail
		// comes back only on a missed drop.
		m_gameImage.LoadTexture(m_imageAssetName);
		m_gameImage.Image.SetNativeSize();
		m_gameImage.Image.rectTransform.SetMaxSize(m_maxSize);
		transform.localScale = m_dragScale;
		
		m_currentlyDragging = this;
		
		AudioManager.Instance.PlaySfx("ui_click_1", 1.0f);
	}
	
	void IDragHandler.OnDrag(PointerEventData eventData)
	{
		if (m_currentlyDragging != this)
		{
			return;
		}
		
		// Maps the mouse position into the canvas's local space through its camera, then back to
		// world space, so the button follows the pointer.
		Canvas parentCanvas = GameObject.Find("Canvas").GetComponent<Canvas>();
		Vector2 pos;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(parentCanvas.transform as RectTransform, Input.mousePosition, parentCanvas.worldCamera, out pos);
		transform.position = parentCanvas.transform.TransformPoint(pos);
		transform.localScale = m_dragScale;
	}
	
	void IEndDragHandler.OnEndDrag(PointerEventData eventData)
	{
		if (m_currentlyDragging != this)
		{
			return;
		}
		
		// If close to target, lock to target
		if (Vector3.Distance(transform.localPosition, this.m_desiredPosition) < 50.0f)
		{
			// The drop test compares localPosition under the drag parent, so m_desiredPosition is
			// in that parent's space; e.g. a drop 30 units away snaps here, and one 60 units away
			// returns home.
			transform.localPosition = this.m_desiredPosition;
			// Disabling runs OnDisable, which clears m_currentlyDragging so another button can be
			// dragged.
			enabled = false;
			// Only the holder is destroyed; the button survives because it was moved to the drag
			// parent when the drag began.
			Destroy(this.m_defaultParent.gameObject);
			
			if (OnClueButtonCompleted != null)
			{
				OnClueButtonCompleted(this);
			}
			AudioManager.Instance.PlaySfx("ui_click_1", 1.0f);
		}
		else
		{
			// Return to original parent, scale and thumbnail at start pos
			transform.SetParent(this.m_defaultParent);
			transform.localScale = Vector3.one;
			transform.localPosition = Vector3.zero;
			
			m_gameImage.LoadTexture(m_thumbnailAssetName);
			m_gameImage.Image.rectTransform.SetMaxSize(m_thumbSize);
			m_currentlyDragging = null;
			AudioManager.Instance.PlaySfx("ui_click_1", 1.0f);
		}
	}
	
	#endregion
	
	public string Id { get { return m_id; } }
	
	public Vector3 DragScale {
		get { return m_dragScale; }
		set { m_dragScale = value; }
	}
	
	/// <summary>
	/// Needs HiddenObjectDefinition.Definitions loaded and holding id, or the lookup throws. The
	/// returned button sits on the image's object, nested under a new holder named id at
	/// defaultParent's origin; a missed drop returns the button to that holder.
	/// </summary>
	public static ClueButton CreateButton(string id,
	                                      float thumbSize,
	                                      float maxSize,
	                                      Vector3 desiredPosition,
	                                      Transform defaultParent,
	                                      Transform dragParent)
	{
		GameObject go = new GameObject(id);
		RectTransform rectTransform = go.AddComponent<RectTransform>();
		
		go.transform.SetParent(defaultParent);
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		
		HiddenObjectDefinition definition = HiddenObjectDefinition.Definitions[id];
		GameImage gameImage = GameImage.CreateImage(definition.Thumbnail);
		
		ClueButton button = gameImage.gameObject.AddComponent<ClueButton>();
		button.m_id = id;
		button.m_thumbSize = thumbSize;
		button.m_maxSize = maxSize;
		button.m_gameImage = gameImage;
		button.m_defaultParent = go.transform;
		button.m_dragParent = dragParent;
		button.m_desiredPosition = desiredPosition;
		button.m_thumbnailAssetName = definition.Thumbnail;
		button.m_imageAssetName = definition.Filename + "-full";
		
		button.transform.SetParent(go.transform);
		button.transform.localScale = Vector3.one;
		button.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		
		gameImage.Image.rectTransform.SetMaxSize(thumbSize);
		return button;
	}
	
	private void OnDisable()
	{
		if (m_currentlyDragging == this)
		{
			m_currentlyDragging = null;
		}
	}
}
