using UnityEngine;
using Prime31.ZestKit;

/// <summary>
/// A recap star that stays hidden until its delay has passed, then pops in with a sound.
/// </summary>
public class HiddenObjectRecapStar : MonoBehaviour
{
	[SerializeField] private float m_enterDuration = 0.4f;

	private ITween<Vector3> m_tween;

	public void Enter(float delay)
	{
		if (m_tween != null)
		{
			m_tween.stop();
		}
		transform.localScale = Vector3.zero;
		Invoke("PlayEnterSound", delay);
		m_tween = transform.ZKlocalScaleTo(Vector3.one, m_enterDuration).setDelay(delay).setEaseType(EaseType.BackOut)
			.setCompletionHandler(tw => { m_tween = null; });
		m_tween.start();
	}

	private void PlayEnterSound()
	{
		AudioManager.Instance.PlaySfx("ui_star_earned_1");
	}

	private void OnDisable()
	{
		CancelInvoke();
		if (m_tween != null)
		{
			m_tween.stop();
			m_tween = null;
		}
	}
}
