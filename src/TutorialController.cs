/*
 * Holds a single tutorial helper that shows a finger over a hidden-object panel and pans that
 * panel. Instance creates a GameObject with this component in play mode if none exists. Awake
 * registers each new instance, and OnDestroy clears the registration. ShowFinger builds a root
 * beside the target, passes the target to a RectTransformMimic and puts the finger prefab inside.
 * The Send and Click methods then drive that finger. PanToPosition needs Setup to have supplied
 * the panel, and Stop cancels the pan and hides the finger.
 */
using UnityEngine;
using Prime31.ZestKit;
using UnityEngine.EventSystems;

public class TutorialController : MonoBehaviour
{
	private static TutorialController _instance;
	private HiddenObjectPanel m_hiddenObjectPanel;
	private GameObject m_tutorialFingerRoot;
	[SerializeField] private GameObject m_tutorialFingerPrefab;
	private GameObject m_tutorialFinger;
	private ITween<Vector2> m_panTween;

	public static TutorialController Instance
	{
		get
		{
			// Outside play mode nothing is created, so this can return null.
			if (Application.isPlaying && _instance == null)
			{
				// create a new game object and TutorialController to it
				_instance = new GameObject("_TutorialController").AddComponent<TutorialController>();
			}
			
			return _instance;
		}
	}
	
	public void Setup(HiddenObjectPanel hiddenObjectPanel)
	{
		m_hiddenObjectPanel = hiddenObjectPanel;
	}
	
	public void Clear()
	{
		HideFinger();
	}
	
	private void Awake()
	{
		// AddComponent runs Awake at once, so the lazily created instance is registered here too.
		_instance = this;
	}

	public void ShowFinger(Transform target, float x, float y)
	{
		// Any earlier finger and root are removed first, so at most one exists.
		HideFinger();
		m_tutorialFingerRoot = new GameObject();
		m_tutorialFingerRoot.transform.SetParent(target.parent);
		m_tutorialFingerRoot.transform.localPosition = Vector3.zero;
		m_tutorialFingerRoot.transform.localScale = Vector3.one;
		m_tutorialFingerRoot.AddComponent<RectTransform>();
		m_tutorialFingerRoot.name = "TutorialFingerRoot";
		
		RectTransformMimic mimic = m_tutorialFingerRoot.AddComponent<RectTransformMimic>();
		mimic.TargetTransform = (RectTransform)target;
		
		m_tutorialFinger = (GameObject) Instantiate(m_tutorialFingerPrefab);
		// false keeps the prefab's local layout, and the finger is then placed at (x, y) inside
		// the root.
		m_tutorialFinger.transform.SetParent(m_tutorialFingerRoot.transform, false);
		m_tutorialFinger.transform.localPosition = new Vector3(x, y, 0);
	}
	
	public void OnDisable()
	{
		HideFinger();
	}

	public void SendFingerToPosition(float x, float y)
	{
		TutorialFinger tutFinger = m_tutorialFinger.GetComponent<TutorialFinger>();
		tutFinger.GotoPosition(x, y, 2, 0);
	}
	
	public void SendFingerToTransform(RectTransform rectTransform)
	{
		// Aims 75 units below the target: anchored (120, 40) sends the finger to (120, -35) over 2
		// seconds.
		SendFingerToPosition(rectTransform.anchoredPosition.x, rectTransform.anchoredPosition.y - 75);
	}
	
	public void HideFinger()
	{
		if (m_tutorialFinger != null)
		{
			TutorialFinger tutFinger = m_tutorialFinger.GetComponent<TutorialFinger>();
			tutFinger.Dismiss();
		}

		if (m_tutorialFingerRoot != null)
		{
			Destroy(m_tutorialFingerRoot);
			m_tutorialFingerRoot = null;
		}
	}

	public void ClickObject(GameObject gameObject)
	{
		// Goes with the finger
		PointerEventData data = new PointerEventData(EventSystem.current);
		ExecuteEvents.Execute(gameObject, data, ExecuteEvents.pointerDownHandler);
		
		TutorialFinger tutFinger = m_tutorialFinger.GetComponent<TutorialFinger>();
		tutFinger.Click();
	}
	
	public void PanToPosition(float x, float y, float duration = 0.3f)
	{
		RectTransform rt = (RectTransform)m_hiddenObjectPanel.MainTransform;

		// A pan still running is stopped first, so only one tween moves the panel.
		if (m_panTween != null && m_panTween.isRunning())
		{
			m_panTween.stop();
		}

		// The coordinates are negated and then clamped by the panel, so an object at (300, -100)
		// asks for (-300, 100). The handler clears the reference once the pan ends.
		m_panTween = rt.ZKanchoredPositionTo(m_hiddenObjectPanel.GetClampedBackgroundPosition(new Vector3(-x, -y)), duration).setEaseType(Prime31.ZestKit.EaseType.QuadOut).setCompletionHandler(delegate(ITween<Vector2> tw) {
			m_panTween = null;
		});
		m_panTween.start();
	}
	
	public void Stop()
	{
		if (m_panTween != null)
		{
			if (m_panTween.isRunning())
			{
				m_panTween.stop();
			}
			m_panTween = null;
		}
		
		HideFinger();
	}
	
	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}
}
