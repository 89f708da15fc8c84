/*
 * Swaps this object's Image between a default and an error sprite, resizing it to the sprite's
 * native size.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurrentCommandHighlight : MonoBehaviour {
	[SerializeField]
	Sprite m_defaultImage;
	[SerializeField]
	Sprite m_errorImage;

	Image m_image;

	/// <summary>
	/// SetDefault and SetError rely on m_image, which is only assigned here.
	/// </summary>
	void Start(){
		m_image = GetComponent<Image> ();
	}

	public void SetDefault(){
		m_image.sprite = m_defaultImage;
		m_image.SetNativeSize ();
	}

	public void SetError(){
		m_image.sprite = m_errorImage;
		m_image.SetNativeSize ();
	}
}
