using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks the puppy's name. An empty name is not taken. In story naming the chosen page opens once
/// the name is confirmed.
/// </summary>
public class NamePuppyPanel : MonoBehaviour
{
	#region Serialized Vars
	[SerializeField] private InputField		m_nameInput;
	[SerializeField] private Button			m_confirmButton;
	#endregion

	#region Private Vars
	private static NamePuppyPanel s_instance;

	private bool m_storyNaming;
	#endregion

	#region Events
	public static event Action<string> NamePuppyEvent;
	#endregion

	#region Properties
	public static NamePuppyPanel Instance
	{
		get { return s_instance; }
	}

	/// <summary>
	/// Set by the opener after AddPanel; read only on confirm.
	/// </summary>
	public bool StoryNaming
	{
		get { return m_storyNaming; }
		set { m_storyNaming = value; }
	}
	#endregion

	#region Unity Methods
	private void Awake()
	{
		s_instance = this;

		m_confirmButton.onClick.AddListener( delegate() { OnConfirmButtonClicked(); } );
	}
	#endregion

	#region Private Methods
	private void OnConfirmButtonClicked()
	{
		string puppyName = m_nameInput.text.Trim();
		if (puppyName == string.Empty)
		{
			return;
		}

		GameStateManager.Instance.PuppyName = puppyName;

		if (NamePuppyEvent != null)
		{
			NamePuppyEvent(puppyName);
		}

		GameStateManager.Instance.Save();

		PanelManager.Instance.RemovePanel( gameObject );

		if (m_storyNaming)
		{
			PageSelectPanel.Instance.OpenSelectedPage();
		}
	}
	#endregion
}
