/*
 * Dialogue box that shows a line of text, a character icon and an advance button.
 * SetAdvanceButtonListener keeps at most one of its own listeners on the button by removing the
 * previous one first. SetCharacterIcon and Clear both empty the icon container, so a single call
 * to SetCharacterIcon leaves exactly one icon.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class StoryDialogueBox : MonoBehaviour
{
	[SerializeField]
	private Text			m_text;

	[SerializeField]
	private RectTransform 	m_iconContainer;

	[SerializeField]
	private Button			m_advanceButton;
	private UnityEngine.Events.UnityAction	m_advanceButtonClickListener;

	public delegate void StoryDialogueBoxButtonHandler();
	public event StoryDialogueBoxButtonHandler	OnAdvanceButtonClicked;

	public void SetAdvanceButtonListener(UnityEngine.Events.UnityAction listener)
    {
        // Only the listener stored by this method is removed; listeners attached elsewhere stay on
        // the button.
        if( m_advanceButtonClickListener != null )
        {
            m_advanceButton.onClick.RemoveListener(m_advanceButtonClickListener);
        }
        m_advanceButtonClickListener = listener;
        m_advanceButton.onClick.AddListener(m_advanceButtonClickListener);
    }

	public void SetAdvanceButtonActive( bool active )   
	{
		m_advanceButton.gameObject.SetActive( active );
	}

	public void SetText( string text )      
	{
		m_text.text = text;
	}

	public void SetCharacterIcon( Character.CharacterName characterName, string assetNameSuffix )
	{
		Extensions.DestroyAllChildrenImmediate(m_iconContainer);

        // The icon name uses the outfit name up to its first underscore, so outfit "casual_ch2"
        // with suffix "Happy" gives "casualStoryIconHappy".
        string gameImageName = CharacterManager.Instance.Characters[characterName].CurrentChapterOutfitName.Split('_')[0] + "StoryIcon" + assetNameSuffix;
		GameImage gameImage = GameImage.CreateImage( gameImageName );

		gameImage.transform.SetParent( m_iconContainer );
		gameImage.transform.localScale = Vector3.one;
		gameImage.transform.localPosition = Vector3.zero;
	}

	public void Clear()
	{
        SetText(string.Empty);
		Extensions.DestroyAllChildrenImmediate(m_iconContainer);
	}
}
