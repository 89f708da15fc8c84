/*
 * Shows one hidden object in a thumbnail slot. SetHiddenObject binds the object and sets the
 * background sprite, the found marker, the thumbnail texture and the silhouette material. While
 * enabled, the static FoundEvent updates the marker and background, but only for the bound object.
 */
using UnityEngine;
using GARVETEC;

public class HiddenObjectThumbnail : MonoBehaviour 
{
	[SerializeField]
	private GameObject m_foundGameObject;

	[SerializeField]
	private Transform m_imageBackground;

	[SerializeField]
	private Transform m_wordsBackground;

	[SerializeField]
	private UnityEngine.UI.Text m_label;

	[SerializeField]
	private Material m_silhouetteMaterial;

	[SerializeField]
	private Sprite m_unfoundBackgroundSprite;

	[SerializeField]
	private Sprite m_foundBackgroundSprite;

	/// <summary>
	/// Looked up on first use in SetBackgroundImageFound and cached.
	/// </summary>
	private UnityEngine.UI.Image m_backgroundImage;

	private HiddenObject m_hiddenObject;
	private GameImage m_gameImage;

	void OnEnable()
	{
		HiddenObject.FoundEvent += OnHiddenObjectFound;
	}

	void OnDisable()
	{
		HiddenObject.FoundEvent -= OnHiddenObjectFound;
	}

	/// <summary>
	/// Sets the thumbnail to the object's found or unfound look before loading, so a reused
	/// thumbnail drops the previous object's state.
	/// </summary>
	public void SetHiddenObject(HiddenObject hiddenObject)
	{
		m_hiddenObject = hiddenObject;

		SetBackgroundImageFound(hiddenObject.IsFound);
		m_imageBackground.gameObject.SetActive(true);
		m_wordsBackground.gameObject.SetActive(false);

		m_foundGameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -29f);

		// The child GameImage is created once, with zero local position and unit scale, and then
		// reused; later calls only reload its texture.
		if(m_gameImage == null)
		{
			var gameImageObject = new GameObject("Thumbnail");
			gameImageObject.transform.parent = m_imageBackground;
			gameImageObject.transform.localPosition = Vector3.zero;
			gameImageObject.transform.localScale = Vector3.one;

			m_gameImage = gameImageObject.AddComponent<GameImage>();
		}

		m_gameImage.LoadTexture(m_hiddenObject.ThumbnailAssetName);
		m_gameImage.Image.rectTransform.SetMaxSize(80f);

		// When silhouettes are off, the material is reset to null, so a reused thumbnail does not
		// keep the previous silhouette.
		if(HiddenObjectPanel.Instance.IsSilhouette)
		{
			m_gameImage.Image.material = m_silhouetteMaterial;
		}

		else if(m_gameImage != null)
		{
			m_gameImage.Image.material = null;
		}

		m_foundGameObject.SetActive(hiddenObject.IsFound);
	}

	/// <summary>
	/// Until SetHiddenObject is called the bound object is null, so found events for real objects
	/// are ignored.
	/// </summary>
	void OnHiddenObjectFound (HiddenObject hiddenObject)
	{
		if(hiddenObject == m_hiddenObject)
		{
			m_foundGameObject.SetActive(hiddenObject.IsFound);
			SetBackgroundImageFound(hiddenObject.IsFound);
		}
	}

	private void SetBackgroundImageFound(bool found)
	{
		if(m_backgroundImage == null)
		{
			m_backgroundImage = m_imageBackground.GetComponent<UnityEngine.UI.Image>();
		}

		if(found)
		{
			m_backgroundImage.sprite = m_foundBackgroundSprite;
		}

		else
		{
			m_backgroundImage.sprite = m_unfoundBackgroundSprite;
		}
	}
}
