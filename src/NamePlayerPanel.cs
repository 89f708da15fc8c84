using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks the player's name once the game is beaten, then opens the game complete screen. An empty
/// name is not taken. Instance outlives the panel's removal, since GameCompletePanel reads it.
/// </summary>
public class NamePlayerPanel : MonoBehaviour
{
	#region Serialized Vars
	[SerializeField] private InputField		m_nameInput;
	[SerializeField] private Button			m_confirmButton;
	#endregion

	#region Private Vars
	private static NamePlayerPanel s_instance;

	private string m_playerName = string.Empty;
	#endregion

	#region Properties
	public static NamePlayerPanel Instance
	{
		get { return s_instance; }
	}

	public string PlayerName
	{
		get { return m_playerName; }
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
		string playerName = m_nameInput.text.Trim();
		if (playerName == string.Empty)
		{
			return;
		}

		m_playerName = playerName;

		PanelManager.Instance.RemovePanel( gameObject );
		PanelManager.Instance.AddPanel( "GameCompletePanel" );
	}
	#endregion
}
