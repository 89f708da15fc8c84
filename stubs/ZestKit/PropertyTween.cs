// Stand-in for the Prime31 ZestKit tween library: one tween of a value read and written through delegates.
using System;
using UnityEngine;

namespace Prime31.ZestKit
{
	internal interface ITweenTick
	{
		object target { get; }
		/// <summary>Advances the tween; true once it has ended and can leave the tick list.</summary>
		bool tick(float deltaTime);
	}

	internal sealed class PropertyTween<T> : ITween<T>, ITweenTick where T : struct
	{
		private enum State { Idle, Running, Paused, Complete }

		private readonly object m_target;
		private readonly Func<T> m_get;
		private readonly Action<T> m_set;
		private readonly Func<T, T, float, T> m_lerp;
		private readonly T m_to;
		private readonly float m_duration;
		private T m_from;
		private bool m_hasFrom, m_reversed;
		private float m_delay, m_delayBetweenLoops, m_elapsed, m_wait;
		private EaseType m_easeType = EaseType.QuartIn;
		private LoopType m_loopType;
		private int m_loops = 1, m_legsLeft;
		private Action<ITween<T>> m_onComplete;
		private State m_state = State.Idle;

		public PropertyTween(object target, Func<T> get, Action<T> set, Func<T, T, float, T> lerp, T to, float duration)
		{
			m_target = target;
			m_get = get;
			m_set = set;
			m_lerp = lerp;
			m_to = to;
			m_duration = duration;
		}

		public object target { get { return m_target; } }

		#region Setters
		public ITween<T> setEaseType(EaseType easeType) { m_easeType = easeType; return this; }
		public ITween<T> setDelay(float delay) { m_delay = delay; return this; }
		public ITween<T> setCompletionHandler(Action<ITween<T>> completionHandler) { m_onComplete = completionHandler; return this; }
		public ITween<T> setFrom(T from) { m_from = from; m_hasFrom = true; return this; }

		public ITween<T> setLoops(LoopType loopType, int loops = 1, float delayBetweenLoops = 0f)
		{
			m_loopType = loopType;
			m_loops = loops;
			m_delayBetweenLoops = delayBetweenLoops;
			return this;
		}
		#endregion

		#region Control
		public void start()
		{
			if (!m_hasFrom)
			{
				m_from = m_get();
			}
			else
			{
				m_set(m_from);
			}
			m_elapsed = 0f;
			m_wait = m_delay;
			m_reversed = false;
			m_legsLeft = m_loopType == LoopType.PingPong ? 2 * Math.Max(1, m_loops) : 1;
			m_state = State.Running;
			ZestKit.instance.add(this);
		}

		public bool isRunning() { return m_state == State.Running; }

		public void pause()
		{
			if (m_state == State.Running)
			{
				m_state = State.Paused;
			}
		}

		public void resume()
		{
			if (m_state == State.Paused)
			{
				m_state = State.Running;
			}
		}

		public void stop(bool bringToCompletion = false)
		{
			if (m_state != State.Running && m_state != State.Paused)
			{
				return;
			}
			if (bringToCompletion)
			{
				if (m_legsLeft % 2 == 0)
				{
					m_reversed = !m_reversed;
				}
				complete();
			}
			else
			{
				m_state = State.Complete;
			}
		}
		#endregion

		public bool tick(float deltaTime)
		{
			if (m_state == State.Paused)
			{
				return false;
			}
			if (m_state != State.Running)
			{
				return true;
			}
			UnityEngine.Object obj = m_target as UnityEngine.Object;
			if (obj == null)
			{
				m_state = State.Complete;
				return true;
			}

			m_elapsed += deltaTime;
			while (m_elapsed >= m_wait)
			{
				float t = m_elapsed - m_wait;
				if (t < m_duration)
				{
					apply(t / m_duration);
					return false;
				}
				m_elapsed = t - m_duration;
				m_legsLeft--;
				if (m_legsLeft <= 0)
				{
					complete();
					break;
				}
				m_reversed = !m_reversed;
				m_wait = m_delayBetweenLoops;
			}
			return m_state != State.Running && m_state != State.Paused;
		}

		private void apply(float progress)
		{
			float eased = Ease.Apply(m_easeType, progress);
			m_set(m_lerp(m_from, m_to, m_reversed ? 1f - eased : eased));
		}

		/// <summary>Sets the end value of the last leg, then runs the handler once.</summary>
		private void complete()
		{
			apply(1f);
			m_state = State.Complete;
			if (m_onComplete != null)
			{
				m_onComplete(this);
			}
		}
	}
}
