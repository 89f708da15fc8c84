using UnityEngine;
using Prime31.ZestKit;
using UnityEngine.UI;

public class TutorialFinger : MonoBehaviour
{
	[SerializeField] private GameObject m_glow;

	private ITween<Vector2> m_tween;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void GotoPosition(float x, float y, float duration = 2f, float delay = 0f)
	{
		Debug.Log("Tutorial finger going to position: " + x + ", " + y);
		RectTransform rt = (RectTransform)transform;
		Debug.Log(rt);
		// The completion handler drops the reference, so OnDisable only stops a tween that is
		// still tracked. A move still running is stopped first.
		if (m_tween != null && m_tween.isRunning())
		{
			m_tween.stop();
		}
		m_tween = rt.ZKanchoredPositionTo(new Vector3(x, y), duration).setDelay(delay).setEaseType(Prime31.ZestKit.EaseType.Linear).setCompletionHandler(delegate(ITween<Vector2> tw) {
			m_tween = null;
		});
		m_tween.start();
	}

	public void Click()
	{
		Image img = m_glow.GetComponent<Image>();
		// The glow flashes fully on and then fades out over 1 s.
		img.ZKalphaTo(0f, 1f).setFrom(1f).start();
	}

	public void Dismiss()
	{
		// Destroying the object triggers OnDisable, which stops any move in progress.
		Destroy(this.gameObject);
	}

	public void OnDisable()
	{
		if (m_tween != null)
		{
			if (m_tween.isRunning())
			{
				m_tween.stop();
			}
			m_tween = null;
		}
	}
}
