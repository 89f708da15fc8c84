/*
 * Copies a target RectTransform's anchored position, local scale and world rotation onto this
 * object's RectTransform every frame and whenever a new target is assigned.
 */
using UnityEngine;

public class RectTransformMimic : MonoBehaviour
{
	// Variables
	[SerializeField]
	private RectTransform m_targetTransform;

	private RectTransform m_rectTransform;

	// Properties
	public RectTransform TargetTransform
	{
		get { return m_targetTransform; }
		set { m_targetTransform = value; UpdateTransforms(); }
	}

	// Functions
	private void Start()
	{
	}

	private void Update()
	{
		UpdateTransforms();
	}

	private void UpdateTransforms()
	{
		// The own RectTransform is fetched lazily because the TargetTransform setter can run
		// before Update.
		if (m_rectTransform == null)
		{
			m_rectTransform = gameObject.GetComponent<RectTransform>();
		}

		// A target must be set before the first Update or assignment reaches here.
		m_rectTransform.anchoredPosition = m_targetTransform.anchoredPosition;
		m_rectTransform.localScale = m_targetTransform.localScale;
		m_rectTransform.rotation = m_targetTransform.rotation;
	}
}
