using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A list of events, each at a time in seconds from Begin, invoked in time order while the game
/// is not paused. Stop cancels the ones still pending.
/// </summary>
public class ActionTimeline : MonoBehaviour
{
	[Serializable]
	public class TimedEvent
	{
		public float m_time;
		public UnityEvent m_event = new UnityEvent();
	}

	[SerializeField] private List<TimedEvent> m_events = new List<TimedEvent>();

	private float m_elapsed;
	private int m_nextIndex;
	private bool m_running;
	private bool m_isPaused;

	public void Begin()
	{
		// A stable sort, so events at the same time keep their listed order.
		m_events = m_events.OrderBy(e => e.m_time).ToList();
		m_elapsed = 0f;
		m_nextIndex = 0;
		m_running = true;
	}

	public void Stop()
	{
		m_running = false;
	}

	private void OnEnable()
	{
		GameStateManager.GamePause += OnGamePause;
		GameStateManager.GameUnpause += OnGameUnpause;
	}

	private void OnDisable()
	{
		GameStateManager.GamePause -= OnGamePause;
		GameStateManager.GameUnpause -= OnGameUnpause;
	}

	private void OnGamePause()
	{
		m_isPaused = true;
	}

	private void OnGameUnpause()
	{
		m_isPaused = false;
	}

	private void Update()
	{
		if (!m_running || m_isPaused)
		{
			return;
		}
		m_elapsed += Time.deltaTime;
		// An event may call Stop, which ends the run before the next one.
		while (m_running && m_nextIndex < m_events.Count && m_events[m_nextIndex].m_time <= m_elapsed)
		{
			m_events[m_nextIndex++].m_event.Invoke();
		}
		if (m_nextIndex >= m_events.Count)
		{
			m_running = false;
		}
	}
}
