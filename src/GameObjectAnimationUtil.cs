/*
 * Freezes or restores animation under a root by turning off or on its Animator, Animation and
 * CodeScrollAnimation components and hiding or showing particle renderers.
 */
using UnityEngine;

public class GameObjectAnimationUtil : MonoBehaviour {
	public static void PauseAllChildAnimations(Transform root) {
		// GetComponentsInChildren also covers the root and, by default, only active objects.
		Animator[] animators = root.GetComponentsInChildren<Animator>();
		for (int i = 0, count = animators.Length; i < count; i++) {
			Animator animator = animators[i];
			animator.enabled = false;
		}

		Animation[] animations = root.GetComponentsInChildren<Animation>();
		for (int i = 0, count = animations.Length; i < count; i++) {
			Animation animation = animations[i];
			animation.enabled = false;
		}

		CodeScrollAnimation[] codeScrolls = root.GetComponentsInChildren<CodeScrollAnimation>();
		for (int i = 0, count = codeScrolls.Length; i < count; i++) {
			CodeScrollAnimation codeScroll = codeScrolls[i];
			codeScroll.enabled = false;
		}

		var particleSystems = root.GetComponentsInChildren<ParticleSystem>();
		for (int i = 0, count = particleSystems.Length; i < count; i++) {
			var particleSystem = particleSystems[i];
			// Particles are only hidden here, not paused, because this switches off just the
			// renderer.
			particleSystem.renderer.enabled = false;
		}
	}

	public static void ResumeAllChildAnimations(Transform root) {
		Animator[] animators = root.GetComponentsInChildren<Animator>();
		for (int i = 0, count = animators.Length; i < count; i++) {
			Animator animator = animators[i];
			animator.enabled = true;
		}

		Animation[] animations = root.GetComponentsInChildren<Animation>();
		for (int i = 0, count = animations.Length; i < count; i++) {
			Animation animation = animations[i];
			animation.enabled = true;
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
