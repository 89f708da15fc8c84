/*
 * Spins the transform each frame by adding a per-axis angular speed to its local Euler angles.
 */
using UnityEngine;

public class RotateTransform : MonoBehaviour
{
	// Variables
	[SerializeField]
	private Vector3 m_speed;

	private Transform m_transform;

	// Functions
	private void Awake()
	{
		m_transform = transform;
	}

	private void Update()
	{
		var angles = m_transform.localEulerAngles;

		// The speed is in degrees per second, so (0, 90, 0) gives a quarter turn about Y each
		// second.
		angles += m_speed * Time.deltaTime;

		m_transform.localEulerAngles = angles;
	}
}
