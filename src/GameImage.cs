using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An Image showing an AssetManager image asset, loaded at once and sized to the image's own
/// width and height.
/// </summary>
public class GameImage : MonoBehaviour
{
	#region Private Vars
	private Image m_image;
	private RectTransform m_rectTransform;
	private int m_width;
	private int m_height;
	#endregion

	#region Public Properties
	public Image Image
	{
		get { return m_image; }
	}

	public Transform Transform
	{
		get { return m_rectTransform; }
	}

	public int Width
	{
		get { return m_width; }
	}

	public int Height
	{
		get { return m_height; }
	}
	#endregion

	#region Unity Methods
	private void Awake()
	{
		AddComponents();
	}
	#endregion

	#region Public Methods
	public static GameImage CreateImage(string assetName)
	{
		GameImage gameImage = new GameObject(assetName).AddComponent<GameImage>();
		gameImage.LoadTexture(assetName);
		return gameImage;
	}

	/// <summary>
	/// Can be called again to swap the image; the rect takes each new image's size. An unknown
	/// name leaves an empty image of size zero.
	/// </summary>
	public void LoadTexture(string assetName)
	{
		AddComponents();

		AssetManager.ImageAsset asset = AssetManager.LoadAsset(assetName) as AssetManager.ImageAsset;
		if (asset == null)
		{
			m_image.sprite = null;
			m_width = 0;
			m_height = 0;
		}
		else
		{
			Texture2D texture = asset.Texture;
			m_image.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			// The logical size from before any shrinking to the device's texture limit.
			m_width = asset.Width;
			m_height = asset.Height;
		}
		m_rectTransform.sizeDelta = new Vector2(m_width, m_height);
	}
	#endregion

	#region Private Methods
	/// <summary>
	/// Also run from LoadTexture, since an object under an inactive parent has not woken yet.
	/// </summary>
	private void AddComponents()
	{
		if (m_image != null)
		{
			return;
		}
		m_rectTransform = GetComponent<RectTransform>();
		if (m_rectTransform == null)
		{
			m_rectTransform = gameObject.AddComponent<RectTransform>();
		}
		m_image = GetComponent<Image>();
		if (m_image == null)
		{
			m_image = gameObject.AddComponent<Image>();
		}
	}
	#endregion
}
