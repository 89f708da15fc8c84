/*
 * Shows one garment image for a character: Awake adds a GameImage, and SetGarmentDefinition loads
 * the definition's ImageName into it.
 */
using UnityEngine;

public class DressUpCharacter : MonoBehaviour
{
	private Character.CharacterName m_characterName;
	
	public Character.CharacterName CharacterName
	{
		get { return m_characterName; }
		set { m_characterName = value; }
	}
	
	private GameImage m_gameImage;
	
	void Awake()
	{
		m_gameImage = gameObject.AddComponent<GameImage>();
	}
	
	public void SetGarmentDefinition(GarmentDefinition definition)
	{
		m_gameImage.LoadTexture(definition.ImageName);
	}
}
