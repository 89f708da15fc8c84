/*
 * Holds a garment button's serialized button, index and image, and SetSelected swaps the image
 * between its selected and unselected sprites.
 */
using UnityEngine;
using Prime31.ZestKit;
using UnityEngine.UI;

public class GarmentButton : MonoBehaviour
{
	[SerializeField]
	private Button m_button;
	
	[SerializeField]
	private int m_index;
	
	[SerializeField]
	private Image m_image;
	
	[SerializeField]
	private Sprite m_selectedSprite,
		m_unselectedSprite;
	
	public Button Button { get { return m_button; } }
	public int Index { get { return m_index; } }
	
	public void SetSelected(bool selected)
	{
		if (selected)
		{
			m_image.sprite = m_selectedSprite;
		}
		else
		{
			m_image.sprite = m_unselectedSprite;
		}
	}
}
