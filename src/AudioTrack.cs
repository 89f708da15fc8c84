using UnityEngine;

/// <summary>
/// One playing sound: an AudioSource on the AudioManager. ChannelType names the channels that can be muted.
/// </summary>
public class AudioTrack
{
	public enum ChannelType
	{
		Music,
		Sfx
	}

	private AudioSource m_source;
	private string m_resourcePath = string.Empty;
	private bool m_paused;

	public AudioTrack(AudioSource source)
	{
		m_source = source;
	}

	public AudioSource Source
	{
		get { return m_source; }
	}

	/// <summary>
	/// The Resources path it was started from, or empty for a named sound.
	/// </summary>
	public string ResourcePath
	{
		get { return m_resourcePath; }
	}

	/// <summary>
	/// Free for reuse once it has finished and is not held paused.
	/// </summary>
	public bool IsFree
	{
		get { return !m_paused && !m_source.isPlaying; }
	}

	public void Play(AudioClip clip, float volume, bool loop, string resourcePath)
	{
		m_paused = false;
		m_resourcePath = resourcePath;
		m_source.clip = clip;
		m_source.volume = volume;
		m_source.loop = loop;
		m_source.time = 0f;
		m_source.Play();
	}

	public void Stop()
	{
		m_paused = false;
		m_source.Stop();
	}

	public void Pause()
	{
		if (m_source.isPlaying)
		{
			m_paused = true;
			m_source.Pause();
		}
	}

	public void Resume()
	{
		if (m_paused)
		{
			m_paused = false;
			m_source.UnPause();
		}
	}
}
