/*
 * Sets this element's CanvasGroup alpha on each enable: 1 when AlertManager reports the serialized
 * alert id, otherwise 0.
 */
using UnityEngine;

public class AlertIcon : MonoBehaviour
{
	[SerializeField]
	private string m_alertId;

	private CanvasGroup m_canvasGroup;

	private void Awake()
	{
		m_canvasGroup = this.GetComponent<CanvasGroup>();
		if (m_canvasGroup == null)
		{
			// A CanvasGroup added here also stops blocking raycasts and interaction. An existing
			// one keeps its own settings.
			m_canvasGroup = this.gameObject.AddComponent<CanvasGroup>();
			m_canvasGroup.blocksRaycasts = false;
			m_canvasGroup.interactable = false;
		}
	}

	private void OnEnable()
	{
		if (AlertManager.Instance.AlertExists(m_alertId))
		{
			m_canvasGroup.alpha = 1;
		}
		else
		{
			m_canvasGroup.alpha = 0;
		}
	}

	private void OnDisable()
	{
	}
}
