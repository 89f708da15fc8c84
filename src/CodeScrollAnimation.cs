using UnityEngine;

/// <summary>
/// Scrolls its rect upward at a steady speed and wraps back after a set distance, like lines of
/// code running up a screen. Disabling the component pauses it where it is.
/// </summary>
public class CodeScrollAnimation : MonoBehaviour
{
	[SerializeField] private float m_speed = 30f;
	[SerializeField] private float m_distance = 300f;

	private RectTransform m_rectTransform;
	private Vector2 m_startPosition;
	private float m_offset;

	private void Awake()
	{
		m_rectTransform = GetComponent<RectTransform>();
		m_startPosition = m_rectTransform.anchoredPosition;
	}

	private void Update()
	{
		m_offset = (m_offset + m_speed * Time.deltaTime) % m_distance;
		m_rectTransform.anchoredPosition = m_startPosition + new Vector2(0f, m_offset);
	}
}
