using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays music and sound effects by clip name from Resources/audio, and sounds by Resources path.
/// One music track fades between volumes; effects share a pool of tracks. Channel mutes are kept
/// in the save file.
/// </summary>
public class AudioManager : MonoBehaviour
{
	#region Serialized Vars
	[SerializeField] private float m_defaultMusicVolume = 1f;
	#endregion

	#region Private Vars
	private const string ClipFolder = "audio/";

	private static AudioManager s_instance;
	// Static, so the save file can be read before the manager wakes.
	private static List<AudioTrack.ChannelType> s_mutedChannels = new List<AudioTrack.ChannelType>();

	private AudioTrack m_musicTrack;
	private List<AudioTrack> m_sfxTracks = new List<AudioTrack>();
	private float m_musicTargetVolume;
	private float m_musicFadeSpeed;
	#endregion

	#region Public Properties
	public static AudioManager Instance
	{
		get { return s_instance; }
	}

	public string MusicTrackClipName
	{
		get
		{
			AudioClip clip = m_musicTrack.Source.clip;
			return clip != null ? clip.name : string.Empty;
		}
	}

	public float DefaultMusicVolume
	{
		get { return m_defaultMusicVolume; }
	}
	#endregion

	#region Unity Methods
	private void Awake()
	{
		s_instance = this;
		m_musicTrack = new AudioTrack(gameObject.AddComponent<AudioSource>());
		ApplyMutes();
	}

	/// <summary>
	/// Moves the music volume toward the fade target at the speed FadeMusicTo set.
	/// </summary>
	private void Update()
	{
		AudioSource source = m_musicTrack.Source;
		float difference = m_musicTargetVolume - source.volume;
		if (difference != 0f)
		{
			float step = m_musicFadeSpeed * Time.deltaTime;
			source.volume = Math.Abs(difference) <= step ? m_musicTargetVolume : source.volume + Math.Sign(difference) * step;
		}
	}
	#endregion

	#region Public Methods
	public void PlaySfx(string clipName, float volume = 1f)
	{
		AudioClip clip = LoadClip(clipName);
		if (clip != null)
		{
			Debug.Log("Sfx: " + clipName);
			PlayOnFreeTrack(clip, volume, string.Empty);
		}
	}

	/// <summary>
	/// Returns null, without throwing, when nothing is at the path.
	/// </summary>
	public AudioTrack PlayResourceSfx(string resourcesPath, float volume)
	{
		AudioClip clip = Resources.Load<AudioClip>(resourcesPath);
		if (clip == null)
		{
			Debug.LogWarning("No sound at " + resourcesPath);
			return null;
		}
		return PlayOnFreeTrack(clip, volume, resourcesPath);
	}

	public void StopClip(string clipName)
	{
		foreach (AudioTrack track in m_sfxTracks)
		{
			if (track.Source.clip != null && track.Source.clip.name == clipName)
			{
				track.Stop();
			}
		}
	}

	/// <summary>
	/// Stops every sound started from a Resources path beginning with the prefix (such as "vo/").
	/// </summary>
	public void StopResourceSfx(string pathPrefix)
	{
		foreach (AudioTrack track in m_sfxTracks)
		{
			if (track.ResourcePath != string.Empty && track.ResourcePath.StartsWith(pathPrefix))
			{
				track.Stop();
			}
		}
	}

	/// <summary>
	/// The clip already playing only fades to the new volume. A new clip fades in from silence;
	/// with continueFromPosition it starts where the previous clip was, so a variant of the same
	/// tune takes over in step.
	/// </summary>
	public void PlayMusic(string clipName, float volume = 1f, bool loop = true, float fadeDuration = 1f, bool continueFromPosition = false)
	{
		AudioSource source = m_musicTrack.Source;
		if (MusicTrackClipName == clipName && source.isPlaying)
		{
			FadeMusicTo(volume, fadeDuration);
			return;
		}
		AudioClip clip = LoadClip(clipName);
		if (clip == null)
		{
			return;
		}
		float time = continueFromPosition && source.isPlaying ? source.time : 0f;
		Debug.Log("Music: " + clipName);
		m_musicTrack.Play(clip, 0f, loop, string.Empty);
		if (time < clip.length)
		{
			source.time = time;
		}
		m_musicTargetVolume = 0f;
		FadeMusicTo(volume, fadeDuration);
	}

	public void FadeMusicTo(float volume, float duration)
	{
		m_musicTargetVolume = volume;
		float distance = Math.Abs(volume - m_musicTrack.Source.volume);
		m_musicFadeSpeed = duration > 0f ? distance / duration : float.MaxValue;
	}

	public void ToggleChannelMute(AudioTrack.ChannelType channel)
	{
		if (!s_mutedChannels.Remove(channel))
		{
			s_mutedChannels.Add(channel);
		}
		ApplyMutes();
	}

	public bool IsChannelMuted(AudioTrack.ChannelType channel)
	{
		return s_mutedChannels.Contains(channel);
	}
	#endregion

	#region Save Data
	public static ArrayList WriteMutedChannels()
	{
		ArrayList result = new ArrayList();
		foreach (AudioTrack.ChannelType channel in s_mutedChannels)
		{
			result.Add(channel.ToString());
		}
		return result;
	}

	public static void ReadMutedChannels(ArrayList channels)
	{
		s_mutedChannels.Clear();
		foreach (object channel in channels)
		{
			s_mutedChannels.Add((AudioTrack.ChannelType)Enum.Parse(typeof(AudioTrack.ChannelType), channel.ToString()));
		}
		if (s_instance != null)
		{
			s_instance.ApplyMutes();
		}
	}
	#endregion

	#region Private Methods
	private AudioClip LoadClip(string clipName)
	{
		AudioClip clip = Resources.Load<AudioClip>(ClipFolder + clipName);
		if (clip == null)
		{
			Debug.LogWarning("No sound named " + clipName);
		}
		return clip;
	}

	private AudioTrack PlayOnFreeTrack(AudioClip clip, float volume, string resourcePath)
	{
		AudioTrack track = m_sfxTracks.Find(t => t.IsFree);
		if (track == null)
		{
			track = new AudioTrack(gameObject.AddComponent<AudioSource>());
			m_sfxTracks.Add(track);
		}
		track.Source.mute = IsChannelMuted(AudioTrack.ChannelType.Sfx);
		track.Play(clip, volume, false, resourcePath);
		return track;
	}

	private void ApplyMutes()
	{
		m_musicTrack.Source.mute = IsChannelMuted(AudioTrack.ChannelType.Music);
		foreach (AudioTrack track in m_sfxTracks)
		{
			track.Source.mute = IsChannelMuted(AudioTrack.ChannelType.Sfx);
		}
	}
	#endregion
}
