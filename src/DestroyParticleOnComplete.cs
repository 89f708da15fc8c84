/*
 * Removes a particle effect's GameObject once its ParticleSystem's duration has elapsed after
 * Start.
 */
using UnityEngine;

public class DestroyParticleOnComplete : MonoBehaviour {

	// Use this for initialization
	public void Start ()
	{
		float duration = GetComponent<ParticleSystem> ().duration;
		// Invoke calls the method by name after the given number of seconds.
		Invoke ("OnComplete", duration);
	}
	
	public void OnComplete()
	{
		Destroy (this.gameObject);
	}
}
