using UnityEngine;

public class GameObjectAnimationUtil : MonoBehaviour {
	/// <summary>
	/// Disables Animator, Animation and CodeScrollAnimation on root and its descendants.
	/// GetComponentsInChildren without includeInactive skips inactive objects.
	/// </summary>
	public static void PauseAllChildAnimations(Transform root) {
		Animator[] animators = root.GetComponentsInChildren<Animator>();
		for (int i = 0, count = animators.Length; i < count; i++) {
			Animator animator = animators[i];
			animator.enabled = false;
		}

		Animation[] animation1s = root.GetComponentsInChildren<Animation>();
		for (int i = 0, count = animation1s.Length; i < count; i++) {
			Animation animation1 = animation1s[i];
			animation1.enabled = false;
		}

		CodeScrollAnimation[] codeScrolls = root.GetComponentsInChildren<CodeScrollAnimation>();
		for (int i = 0, count = codeScrolls.Length; i < count; i++) {
			CodeScrollAnimation codeScroll = codeScrolls[i];
			codeScroll.enabled = false;
		}

		// Particles are only hidden by turning off the renderer; the simulation keeps running.
		var particleSystems = root.GetComponentsInChildren<ParticleSystem>();
		for (int i = 0, count = particleSystems.Length; i < count; i++) {
			var particleSystem = particleSystems[i];
			particleSystem.renderer.enabled = false;
		}
	}

	/// <summary>
	/// Re-enables every matching component, including any that were already disabled before the
	/// pause.
	/// </summary>
	public static void ResumeAllChildAnimations(Transform root) {
		Animator[] animators = root.GetComponentsInChildren<Animator>();
		for (int i = 0, count = animators.Length; i < count; i++) {
			Animator animator = animators[i];
			animator.enabled = true;
		}

		Animation[] animation1s = root.GetComponentsInChildren<Animation>();
		for (int i = 0, count = animation1s.Length; i < count; i++) {
			Animation animation1 = animation1s[i];
			animation1.enabled = true;
		}

		CodeScrollAnimation[] codeScrolls = root.GetComponentsInChildren<CodeScrollAnimation>();
		for (int i = 0, count = codeScrolls.Length; i < count; i++) {
			CodeScrollAnimation codeScroll = codeScrolls[i];
			codeScroll.enabled = true;
		}

		var particleSystems = root.GetComponentsInChildren<ParticleSystem>();
		for (int i = 0, count = particleSystems.Length; i < count; i++) {
			var particleSystem = particleSystems[i];
			particleSystem.renderer.enabled = true;
		}
	}
}
