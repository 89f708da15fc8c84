using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the photo just taken until the player closes it.
/// </summary>
public class PhotoPanel : MonoBehaviour
{
	#region Serialized Vars
	[SerializeField] private RawImage m_photo;
	[SerializeField] private Button m_closeButton;
	#endregion

	#region Private Vars
	private Texture2D m_screenshot;
	#endregion

	#region Public Static Methods
	/// <summary>
	/// The photo is set on the reused panel before AddPanel, so OnEnable shows it.
	/// </summary>
	public static void Display(Texture2D screenshot)
	{
		GameObject panelObj = PanelManager.Instance.GetPanel("PhotoPanel");
		panelObj.GetComponent<PhotoPanel>().m_screenshot = screenshot;
		PanelManager.Instance.AddPanel(panelObj);
	}
	#endregion

	#region Unity Methods
	private void Awake()
	{
		m_closeButton.onClick.AddListener(OnCloseButtonClicked);
	}

	/// <summary>
	/// With no photo taken yet the frame shows empty.
	/// </summary>
	private void OnEnable()
	{
		m_photo.texture = m_screenshot;
		m_photo.gameObject.SetActive(m_screenshot != null);
	}
	#endregion

	#region Private Methods
	private void OnCloseButtonClicked()
	{
		PanelManager.Instance.RemovePanel(gameObject);
	}
	#endregion
}
