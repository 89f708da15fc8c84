/*
 * Base for popups that slide a content container up from 800 units below its resting place while
 * fading a black overlay in, both over 0.5 s with quad-out easing. Subclasses call Show when
 * opened and Hide to run both tweens in reverse, and the panel is removed from PanelManager only
 * when the overlay fade-out completes.
 */
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;

public class AnimatedPopupPanel : MonoBehaviour {

	[SerializeField]
	private Image m_overlay;

	[SerializeField]
	private RectTransform m_container;

	private ITween<Vector3> m_containerPosTween;
	private ITween<Color> m_overlayColorTween;

	protected void Show(bool instant = false) {

		Vector3 offScreenPos = new Vector3(0, -800, 0);
		Vector3 onScreenPos = Vector3.zero;

		// Instant skips both tweens and sets the final position and overlay colour directly.
		if(instant) {
			m_container.localPosition = onScreenPos;
		} else {
			m_container.localPosition = offScreenPos;

			m_containerPosTween = m_container.ZKlocalPositionTo(onScreenPos, 0.5f)
				.setEaseType(EaseType.QuadOut);
			m_containerPosTween.start();
		}

		Color clearColor = Color.black;
		clearColor.a = 0;

		Color opaqueColor = Color.black;
		opaqueColor.a = 0.6784314f;

		if(instant) {
			m_overlay.color = opaqueColor;
		} else {
			m_overlay.color = clearColor;

			m_overlayColorTween = m_overlay.ZKcolorTo(opaqueColor, 0.5f)
				.setEaseType(EaseType.QuadOut);
			m_overlayColorTween.start();
		}
	}

	protected void Hide() {
		
		Vector3 offScreenPos = new Vector3(0, -800, 0);

		m_containerPosTween = m_container.ZKlocalPositionTo(offScreenPos, 0.5f)
			.setEaseType(EaseType.QuadOut);

		m_containerPosTween.start();

		Color clearColor = Color.black;
		clearColor.a = 0;

		// Removal hangs on this tween's completion, so the panel stays registered for the whole
		// 0.5 s fade.
		m_overlayColorTween = m_overlay.ZKcolorTo(clearColor, 0.5f)
			.setEaseType(EaseType.QuadOut).setCompletionHandler((tw) => {
			PanelManager.Instance.RemovePanel(this.gameObject);
		});

		m_overlayColorTween.start();
	}
}
