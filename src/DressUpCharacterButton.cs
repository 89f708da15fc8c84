using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Selects one dress-up character; DressUpPanel wires the click and marks the selected one.
/// </summary>
public class DressUpCharacterButton : MonoBehaviour
{
	[SerializeField]
	private Button m_button;

	[SerializeField]
	private Character.CharacterName m_characterName;

	[SerializeField]
	private Image m_image;

	[SerializeField]
	private Sprite m_selectedSprite,
		m_unselectedSprite;

	public Button Button { get { return m_button; } }
	public Character.CharacterName CharacterName { get { return m_characterName; } }

	/// <summary>
	/// Shows the selected or unselected sprite; it does not change which character is chosen.
	/// </summary>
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
