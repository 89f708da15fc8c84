using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;

/// <summary>
/// Grows this object's Image while fading it out, then destroys the object.
/// </summary>
public class ScaleAndFadeImage : MonoBehaviour
{
	[SerializeField] private float m_duration = 0.75f;
	[SerializeField] private float m_endScale = 2f;

	public void Play()
	{
		Image image = GetComponent<Image>();
		transform.ZKlocalScaleTo(transform.localScale * m_endScale, m_duration).setEaseType(EaseType.QuadOut).start();
		image.ZKalphaTo(0f, m_duration).setEaseType(EaseType.Linear).setCompletionHandler(tw => { Destroy(gameObject); }).start();
	}
}
