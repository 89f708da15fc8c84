/*
 * Represents a findable object in a scene. Initialize builds its image, and the first click while
 * Clickable marks it found, raises FoundEvent and then Found, plays a random found sound and
 * destroys its hint particles. PlayHintPulse tints the image back and forth and runs the particles
 * as a hint. While the object is enabled, the pulse tween pauses and resumes with
 * GameStateManager's pause events, and it is stopped on disable.
 */
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;

public class HiddenObject : MonoBehaviour
{
	public delegate void FoundHandler(HiddenObject hiddenObject);
	public static event FoundHandler Found;
	/// <summary>
	/// Both events fire on each find, FoundEvent before Found; HiddenObjectCluePopupQueue listens
	/// to FoundEvent.
	/// </summary>
	public static System.Action<HiddenObject> FoundEvent;
	
	[SerializeField]
	private Button m_button;
	
	private Image m_image;
	public Image Image { get { return m_image; } }
	
	private bool m_isFound;
	public bool IsFound { get { return m_isFound; } }
	
	private string m_id;
	public string ID { get { return m_id; } }
	
	private string m_assetName;
	public string AssetName { get { return m_assetName; } }
	
	private string m_thumbnailAssetName;
	public string ThumbnailAssetName { get { return m_thumbnailAssetName; } }
	
	private ITween<Color> m_hintPulseTween;
	
	private int m_pageIndex;
	public int PageIndex { get { return m_pageIndex; } set { m_pageIndex = value; } }
	
	public GameObject m_hintParticles;
	
	private bool m_clickable = true;
	public bool Clickable {
		get { return m_clickable; }
		set { m_clickable = value; }
	}
	
	private string[] m_foundSfx = new string[] {
		"ui_hidden_object_found_1",
		"ui_hidden_object_found_2",
		"ui_hidden_object_found_3",
		"ui_hidden_object_found_4",
		"ui_hidden_object_found_5",
		"ui_hidden_object_found_6"
	};
	
	void Awake() {
		// The particles sit at the object's centre at z -5, stopped and cleared until a hint
		// plays.
		m_hintParticles = (GameObject)Instantiate(Resources.Load("prefabs/particles/HintParticles"));
		m_hintParticles.transform.SetParent(transform);
		m_hintParticles.transform.localPosition = Vector3.zero + new Vector3(0, 0, -5);
		m_hintParticles.transform.localScale = Vector3.one;
		m_hintParticles.particleSystem.Stop();
		m_hintParticles.particleSystem.Clear();
	}
	
	void OnEnable()
	{
		GameStateManager.GamePause += OnGamePause;
		GameStateManager.GameUnpause += OnGameUnpause;
	}
	
	void OnDisable()
	{
		GameStateManager.GamePause -= OnGamePause;
		GameStateManager.GameUnpause -= OnGameUnpause;
		
		// Stopping here keeps a pulse from running on while disabled, when pause events no longer
		// reach it.
		if (m_hintPulseTween != null)
		{
			m_hintPulseTween.stop();
			m_hintPulseTween = null;
		}
	}
	
	void OnGamePause()
	{
		if (m_hintPulseTween != null)
		{
			m_hintPulseTween.pause();
		}
	}
	
	void OnGameUnpause()
	{
		if (m_hintPulseTween != null)
		{
			m_hintPulseTween.resume();
		}
	}
	
	public void OnClicked()
	{
		if (!Clickable)
		{
			return;
		}
		
		// Later clicks do nothing, so each object reports being found once.
		if (!m_isFound)
		{
			m_isFound = true;
			
			if (m_hintPulseTween != null)
			{
				m_hintPulseTween.stop();
				m_hintPulseTween = null;
				// The tint is reset to white only when a pulse was running.
				m_image.color = Color.white;
			}
			
			if (FoundEvent != null)
			{
				FoundEvent(this);
			}
			
			if (Found != null)
			{
				Found(this);
			}
			
			AudioManager.Instance.PlaySfx(m_foundSfx.GetRandomElement(), 1.0f);
			
			Destroy(m_hintParticles);
		}
	}
	
	public void Initialize(string id, string assetName, string thumbnailAssetName)
	{
		m_id = id;
		m_assetName = assetName;
		m_thumbnailAssetName = thumbnailAssetName;
		
		// Must run before PlayHintPulse, or before a click during a pulse, since both use m_image.
		m_image = GameImage.CreateImage(m_assetName).Image;
		RectTransform rectTransform = m_image.rectTransform;
		rectTransform.SetParent(transform);
		rectTransform.localPosition = Vector2.zero;
		rectTransform.localScale = Vector3.one;
	}
	
	public void PlayHintPulse()
	{
		// 0.25s per leg ping-ponged 10 times; particles stop when the loops finish. Calling this
		// again stops the old pulse before the new one replaces it.
		if (m_hintPulseTween != null)
		{
			m_hintPulseTween.stop();
		}
		m_hintPulseTween = m_image.ZKcolorTo(new Color(100.0f / 255.0f, 100.0f / 255.0f, 0.0f/255.0f, 1.0f), 0.25f)
			.setEaseType(EaseType.Linear)
			.setLoops(LoopType.PingPong, 10, 0.0f)
			.setCompletionHandler((colorTween) =>
			{	m_hintParticles.particleSystem.Stop();});
		
		
		m_hintPulseTween.start();
		m_hintParticles.particleSystem.Play();
	}
}
