// Plain stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (coroutines, Invoke)
// and the yield instructions. Lifecycle messages are found by reflection (see Engine.cs), never declared here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		internal override string ObjName { get { return gameObject != null ? gameObject.name : ""; } set { gameObject.name = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }

		internal override void DestroyNow()
		{
			if (this is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + name + "'.");
				return;
			}
			if (this is Behaviour b)
			{
				Life.Disable(b);
				if (b.m_awoken)
				{
					Life.Call(b, "OnDestroy");
				}
			}
			(this as MonoBehaviour)?.Stop(null);
			gameObject.m_components.Remove(this);
			m_destroyed = true;
		}
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		internal bool m_awoken;
		internal bool m_onEnabled;
		internal bool m_started;

		/// <summary>Runs OnEnable/OnDisable at once when the object is active.</summary>
		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value)
				{
					return;
				}
				m_enabled = value;
				if (gameObject.activeInHierarchy)
				{
					if (value)
					{
						Life.Wake(this);
					}
					else
					{
						Life.Disable(this);
					}
				}
			}
		}

		public bool isActiveAndEnabled { get { return m_enabled && !m_destroyed && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		#region Coroutines
		/// <summary>Runs the routine to its first yield now; the engine resumes it each frame.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
			{
				return null;
			}
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine);
			Life.s_coroutines.Add(c);
			c.Resume();
			return c;
		}

		public void StopCoroutine(Coroutine routine) { routine?.Stop(); }
		public void StopCoroutine(IEnumerator routine) { Stop(c => c.m_routine == routine); }
		public void StopAllCoroutines() { Stop(null); }

		internal void Stop(Predicate<Coroutine> match)
		{
			foreach (Coroutine c in Life.s_coroutines.ToArray())
			{
				if (c.m_owner == this && (match == null || match(c)))
				{
					c.Stop();
				}
			}
		}
		#endregion

		#region Invoke
		/// <summary>Calls the named parameterless method of this script after time seconds of game time.</summary>
		public void Invoke(string methodName, float time)
		{
			Life.s_invokes.Add(new Life.Invocation { m_owner = this, m_method = methodName, m_due = Time.s_time + time });
		}

		public void CancelInvoke() { Life.s_invokes.RemoveAll(i => i.m_owner == this); }
		public void CancelInvoke(string methodName) { Life.s_invokes.RemoveAll(i => i.m_owner == this && i.m_method == methodName); }
		public bool IsInvoking() { return Life.s_invokes.Exists(i => i.m_owner == this); }
		public bool IsInvoking(string methodName) { return Life.s_invokes.Exists(i => i.m_owner == this && i.m_method == methodName); }
		#endregion
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;

		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>A running routine: a stack of nested enumerators and what the top one waits for.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_owner;
		internal readonly IEnumerator m_routine;
		internal bool m_done;
		internal bool m_endOfFrame;
		private readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		private object m_wait;
		private int m_frame;
		private double m_until;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_owner = owner;
			m_routine = routine;
			m_stack.Push(routine);
		}

		internal void Stop() { m_done = true; }

		/// <summary>Whether the wait is over; never in the frame of the yield (end of frame aside).</summary>
		internal bool Ready()
		{
			if (Time.frameCount <= m_frame)
			{
				return false;
			}
			switch (m_wait)
			{
				case WaitForSeconds _: return Time.s_time >= m_until - 1e-4;
				case WaitForEndOfFrame _: return false;
				case Coroutine c: return c.m_done;
				case AsyncOperation a: return a.isDone;
				case WWW w: return w.isDone;
				default: return true;
			}
		}

		internal void Resume()
		{
			m_endOfFrame = false;
			while (!m_done)
			{
				IEnumerator top = m_stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Life.LogException(e);
					m_done = true;
					return;
				}
				if (!more)
				{
					m_stack.Pop();
					m_done = m_stack.Count == 0;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested)
				{
					m_stack.Push(nested);
					continue;
				}
				m_wait = y;
				m_frame = Time.frameCount;
				m_until = Time.s_time + (y is WaitForSeconds s ? s.m_seconds : 0f);
				m_endOfFrame = y is WaitForEndOfFrame;
				return;
			}
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_done;

		public bool isDone { get { return m_done; } }
		/// <summary>
		/// Progress jumps straight from 0 to 1 in this stub; Unity reports values in between while
		/// the operation runs.
		/// </summary>
		public float progress { get { return m_done ? 1f : 0f; } }
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object m_asset;

		public Object asset { get { return m_asset; } }
	}
}
