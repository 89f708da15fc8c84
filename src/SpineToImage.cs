/*
 * Shows one layer of the scene in the UI by rendering it into a texture. Awake builds two
 * children: a RawImage sized by the width and height fields, and a camera that sees only the
 * "SpineUi" layer and draws into a 512x512 render texture. The RawImage displays that render
 * texture. Each frame, Update keeps the image from being mirrored when this object is flipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpineToImage : MonoBehaviour
{
	// Variables
	[SerializeField]
	private float m_imageWidth = 250.0f;
	[SerializeField]
	private float m_imageHeight = 250.0f;
	[SerializeField]
	private Vector3 m_cameraOffset;
	[SerializeField]
	private Vector3 m_imageOffset;

	private RawImage m_rawImage;
	private Camera m_camera;
	private RenderTexture m_renderTexture;

	// Functions
	private void Awake()
	{
		// Create renderer
		var imageObj = new GameObject();
		imageObj.name = "Image";

		RectTransform rectTransform = imageObj.AddComponent<RectTransform>();
		rectTransform.SetParent(transform);
		rectTransform.sizeDelta = new Vector2(m_imageWidth, m_imageHeight);
		rectTransform.localScale = Vector3.one;
		rectTransform.anchoredPosition3D = m_imageOffset;

		m_rawImage = imageObj.AddComponent<RawImage>();
		
		// Create camera
		var cameraObj = new GameObject();
		cameraObj.name = "Camera";

		m_camera = cameraObj.AddComponent<Camera>();

		// The culling mask has just the "SpineUi" bit set, so this camera draws no other layer.
		m_camera.cullingMask = 1 << LayerMask.NameToLayer("SpineUi");

		var color = m_camera.backgroundColor;
		// Only the background's alpha is zeroed; its RGB stays as it was.
		color.a = 0.0f;
		m_camera.backgroundColor = color;

		cameraObj.transform.SetParent(transform);
		cameraObj.transform.localPosition = Vector3.zero + m_cameraOffset;
		cameraObj.transform.localScale = Vector3.one;

		// Create textures
		m_renderTexture = new RenderTexture(512, 512, 32, RenderTextureFormat.ARGB32);
		// The texture stays 512x512 with a 32-bit depth buffer whatever the image width and
		// height, so the RawImage stretches it to fit.
		m_renderTexture.name = "PuppyRenderTexture";
		m_camera.targetTexture = m_renderTexture;
		m_rawImage.texture = m_renderTexture;

		// Only this GameObject's own layer changes; child objects keep whatever layer they already
		// have.
		gameObject.layer = LayerMask.NameToLayer("SpineUi");
	}

	private void Start()
	{
	}

	/// <summary>
	/// The render texture is made in Awake for this object alone, so it goes with it.
	/// </summary>
	private void OnDestroy()
	{
		Destroy(m_renderTexture);
	}

	private void Update()
	{
		var scaleMutl = new Vector3(1.0f, 1.0f, 1.0f);
		if (transform.localScale.x < 0)
		{
			scaleMutl.x = -1;
		}
		if (transform.localScale.y < 0)
		{
			scaleMutl.y = -1;
		}

		// A negative parent scale on an axis is matched by -1 on the image, which cancels the
		// flip. For a parent at (-2, 1, 1), the image gets (-1, 1, 1): it is still drawn twice as
		// wide but is not mirrored. The Z axis is left at 1.
		m_rawImage.transform.localScale = scaleMutl;
	}
}
