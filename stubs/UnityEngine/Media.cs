// Plain stand-in for the Unity engine: cameras, canvases, sound, animation, particles, physics bodies
// and renderers (they keep the values they are given; nothing is drawn or heard), and WWW.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>One screen pixel is one world unit: screen and world points are the same.</summary>
	public sealed class Camera : Behaviour
	{
		public int cullingMask = -1;
		public Color backgroundColor = Color.black;
		public RenderTexture targetTexture;

		public static Camera[] allCameras { get { return Life.s_behaviours.OfType<Camera>().Where(c => c.isActiveAndEnabled).ToArray(); } }
		public static Camera main { get { return allCameras.FirstOrDefault(); } }

		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
	}

	public sealed class Canvas : Behaviour
	{
		public Camera worldCamera;
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
	}

	public sealed class Rigidbody2D : Component
	{
		public float gravityScale { get; set; } = 1f;
		public Vector2 velocity { get; set; }
		public float angularVelocity { get; set; }
	}

	public sealed class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	/// <summary>Plays in game time: isPlaying turns false after the clip's length unless it loops.</summary>
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool mute;
		private bool m_playing, m_paused;
		private float m_startedAt, m_position;

		/// <summary>Playback position; set before Play it is where Play starts.</summary>
		public float time
		{
			get
			{
				float t = m_playing ? Time.time - m_startedAt : m_position;
				return loop && clip != null && clip.length > 0f ? t % clip.length : t;
			}
			set
			{
				m_startedAt = Time.time - value;
				m_position = value;
			}
		}

		public bool isPlaying { get { return m_playing && clip != null && (loop || Time.time - m_startedAt < clip.length); } }

		public void Play()
		{
			m_startedAt = Time.time - m_position;
			m_position = 0f;
			m_playing = true;
			m_paused = false;
		}

		public void Stop()
		{
			m_playing = m_paused = false;
			m_position = 0f;
		}

		public void Pause()
		{
			if (isPlaying)
			{
				m_position = time;
				m_playing = false;
				m_paused = true;
			}
		}

		public void UnPause()
		{
			if (m_paused)
			{
				Play();
			}
		}
	}

	/// <summary>Keeps its parameters; there are no states or clips to run.</summary>
	public sealed class Animator : Behaviour
	{
		private Dictionary<string, object> m_parameters;
		public float speed = 1f;

		private Dictionary<string, object> Parameters { get { return m_parameters ?? (m_parameters = new Dictionary<string, object>()); } }

		public void SetTrigger(string name) { Parameters[name] = true; }
		public void SetBool(string name, bool value) { Parameters[name] = value; }
		public void Play(string stateName) { }
	}

	public sealed class Animation : Behaviour
	{
		public bool Play() { return true; }
	}

	/// <summary>Nothing is emitted here; duration is how long one cycle would last.</summary>
	[RequireComponent(typeof(Renderer))]
	public sealed class ParticleSystem : Component
	{
		public float duration { get; set; } = 1f;

		public void Play() { }
		public void Stop() { }
		public void Clear() { }
	}

	/// <summary>A real HTTP request (HttpClient, which honours HTTP_PROXY): GET, or POST of a form.</summary>
	public sealed class WWW : IDisposable
	{
		private static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		private volatile bool m_done;
		// Requests in flight; while any is, frames keep to real time as they do in the engine.
		internal static int s_pending;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			System.Threading.Interlocked.Increment(ref s_pending);
			Task.Run(async () =>
			{
				try
				{
					using (HttpResponseMessage response = form == null ? await s_client.GetAsync(url) : await s_client.PostAsync(url, new FormUrlEncodedContent(form.m_fields)))
					{
						bytes = await response.Content.ReadAsByteArrayAsync();
						text = System.Text.Encoding.UTF8.GetString(bytes);
						error = response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
				catch (Exception e)
				{
					error = e.Message;
					text = "";
					bytes = new byte[0];
				}
				m_done = true;
				System.Threading.Interlocked.Decrement(ref s_pending);
			});
		}

		public string url { get; private set; }
		public bool isDone { get { return m_done; } }
		public float progress { get { return m_done ? 1f : 0f; } }
		public string error { get; private set; }
		public string text { get; private set; }
		public byte[] bytes { get; private set; }
		public void Dispose() { }
	}

	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { m_fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}
}
