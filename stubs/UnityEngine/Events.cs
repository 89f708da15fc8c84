// Plain stand-in for the Unity engine: UnityEngine.Events (UnityAction, UnityEvent).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	// Serializable so that Instantiate copies it with its listeners pointed at the copies.
	[Serializable]
	public class UnityEvent
	{
		private List<UnityAction> m_calls = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			m_calls.Add(call);
		}

		public void RemoveListener(UnityAction call)
		{
			m_calls.RemoveAll(c => c == call);
		}

		public void Invoke()
		{
			foreach (UnityAction call in m_calls.ToArray())
			{
				call();
			}
		}
	}
}
