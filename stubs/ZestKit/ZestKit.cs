// Stand-in for the Prime31 ZestKit tween library: the singleton that ticks running tweens each frame.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31.ZestKit
{
	public class ZestKit : MonoBehaviour
	{
		private static ZestKit s_instance;
		private readonly List<ITweenTick> m_tweens = new List<ITweenTick>();

		/// <summary>Created on first use on its own "ZestKit" object.</summary>
		public static ZestKit instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = new GameObject("ZestKit").AddComponent<ZestKit>();
				}
				return s_instance;
			}
		}

		internal void add(ITweenTick tween)
		{
			if (!m_tweens.Contains(tween))
			{
				m_tweens.Add(tween);
			}
		}

		public void removeTween(ITweenable tween)
		{
			tween.stop(false);
			m_tweens.Remove(tween as ITweenTick);
		}

		public void stopAllTweens(bool bringToCompletion = false)
		{
			foreach (ITweenTick tween in m_tweens.ToArray())
			{
				((ITweenable)tween).stop(bringToCompletion);
			}
		}

		/// <summary>Stops the tweens whose target is this very object (the Transform, RectTransform or Image tweened).</summary>
		public void stopAllTweensWithTarget(object target, bool bringToCompletion = false)
		{
			foreach (ITweenTick tween in m_tweens.ToArray())
			{
				if (ReferenceEquals(tween.target, target))
				{
					((ITweenable)tween).stop(bringToCompletion);
				}
			}
		}

		private void Update()
		{
			float deltaTime = Time.deltaTime;
			foreach (ITweenTick tween in m_tweens.ToArray())
			{
				if (tween.tick(deltaTime))
				{
					m_tweens.Remove(tween);
				}
			}
		}
	}
}
