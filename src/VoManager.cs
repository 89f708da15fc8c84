using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays queued voice-over clips from Resources/vo one after another.
/// </summary>
public class VoManager : MonoBehaviour
{
	#region Private Vars
	private const string VoFolder = "vo/";

	private class QueuedVo
	{
		public AudioClip Clip;
		public float Delay;
	}

	private static VoManager s_instance;

	private AudioSource m_source;
	private Queue<QueuedVo> m_queue = new Queue<QueuedVo>();
	private float m_waitTime;
	#endregion

	#region Public Properties
	public static VoManager Instance
	{
		get { return s_instance; }
	}
	#endregion

	#region Unity Methods
	private void Awake()
	{
		s_instance = this;
		m_source = gameObject.AddComponent<AudioSource>();
	}

	/// <summary>
	/// The next clip waits for the current one to end, then for its own delay.
	/// </summary>
	private void Update()
	{
		if (m_queue.Count == 0 || m_source.isPlaying)
		{
			return;
		}
		m_waitTime += Time.deltaTime;
		if (m_waitTime < m_queue.Peek().Delay)
		{
			return;
		}
		m_waitTime = 0f;
		m_source.clip = m_queue.Dequeue().Clip;
		m_source.mute = AudioManager.Instance.IsChannelMuted(AudioTrack.ChannelType.Sfx);
		m_source.time = 0f;
		m_source.Play();
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// Length in seconds, or -1 for an empty or unknown name.
	/// </summary>
	public float GetVoLength(string voName)
	{
		AudioClip clip = LoadClip(voName);
		return clip != null ? clip.length : -1f;
	}

	public void QueueVo(string voName, float delay)
	{
		AudioClip clip = LoadClip(voName);
		if (clip != null)
		{
			QueuedVo vo = new QueuedVo();
			vo.Clip = clip;
			vo.Delay = delay;
			m_queue.Enqueue(vo);
		}
	}

	/// <summary>
	/// Also stops voice lines that popups started through AudioManager.
	/// </summary>
	public void StopAllVo()
	{
		m_queue.Clear();
		m_waitTime = 0f;
		m_source.Stop();
		AudioManager.Instance.StopResourceSfx(VoFolder);
	}
	#endregion

	#region Private Methods
	private AudioClip LoadClip(string voName)
	{
		if (string.IsNullOrEmpty(voName))
		{
			return null;
		}
		return Resources.Load<AudioClip>(VoFolder + voName);
	}
	#endregion
}
