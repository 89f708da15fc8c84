/*
 * Grid cell that displays one puppy command and reports clicks. SetCommand stores the command and
 * builds its icon, label and Button. Clicking raises the static Click event with that command, so
 * every subscriber hears clicks from every item.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PuppyCommandGridItem : MonoBehaviour
{
	#region Serialized Vars
	[SerializeField] private RectTransform 	m_iconContainer;
	[SerializeField] private GameObject		m_lock;
	[SerializeField] private Text			m_text;
	#endregion
	
	#region Public Properties
	public delegate void ClickHandler( Command command );
	public static event ClickHandler Click;

	public void SetCommand(Command command)
	{
		m_command = command;

		UpdateDisplay();
	}
	#endregion
	
	#region Private Properties
	private Command		m_command;
	#endregion

	#region Private Methods
	private void UpdateDisplay()
	{
		Debug.Log( m_command.ToString() );
		// The image and string keys come from the command's name: a command whose ToString is Jump
		// loads image "commandJump" and label key "PUPPY_COMMAND_JUMP".
		GameImage gameImage = GameImage.CreateImage( "command" + m_command.ToString() );
		gameImage.transform.SetParent( m_iconContainer );
		gameImage.transform.localPosition = Vector3.zero;
		gameImage.transform.localScale = Vector3.one;
		m_text.text = Strings.Get( "PUPPY_COMMAND_" + m_command.ToString().ToUpper() );

		m_lock.gameObject.SetActive( false );

		// A fresh Button component is added each time this runs, and its listener forwards to
		// OnClick.
		Button button = gameObject.AddComponent<Button>();
		button.onClick.AddListener( () => OnClick() );
	}

	private void OnClick()
	{
		if ( Click != null )
		{
			Click( m_command );
		}
	}
	#endregion
}
