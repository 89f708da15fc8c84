// Plain stand-in for the Unity engine: Resources (files under Assets/Resources and registered prefabs),
// the asset types (TextAsset, textures, Sprite, Material), Application, Screen, Caching and the
// Android bridge that AssetManager asks for the maximum texture size.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
		private static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		private static string s_root;

		/// <summary>Assets/Resources below the working directory.</summary>
		internal static string Root
		{
			get
			{
				if (s_root == null)
				{
					s_root = Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Resources");
				}
				return s_root;
			}
		}

		/// <summary>
		/// Non-Unity: makes the object a prefab asset that Load(path) returns. It leaves the scene: it and
		/// its children are never active, get no messages and are not found; Instantiate gives live copies.
		/// </summary>
		public static void RegisterPrefab(string path, GameObject prefab)
		{
			bool was = prefab.activeInHierarchy;
			prefab.m_asset = true;
			prefab.transform.m_parent?.m_children.Remove(prefab.transform);
			prefab.transform.m_parent = null;
			Life.Changed(prefab, was);
			s_prefabs[path] = prefab;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		/// <summary>A registered prefab, else Assets/Resources/path.* by extension: .wav an AudioClip,
		/// .png a TextAsset with bytes (a Texture2D or Sprite when asked for), .bytes bytes, else text.</summary>
		public static Object Load(string path, Type type)
		{
			if (s_prefabs.TryGetValue(path, out GameObject prefab) && prefab != null)
			{
				return type.IsInstanceOfType(prefab) ? prefab : null;
			}
			string key = typeof(Texture).IsAssignableFrom(type) || type == typeof(Sprite) ? path + "|" + type.Name : path;
			if (s_loaded.TryGetValue(key, out Object cached) && cached != null)
			{
				return cached;
			}
			string file = Locate(path);
			if (file == null)
			{
				return null;
			}
			byte[] data = File.ReadAllBytes(file);
			string ext = Path.GetExtension(file).ToLowerInvariant();
			Object asset;
			if (ext == ".wav")
			{
				asset = Wav(data);
			}
			else if (ext == ".png" && typeof(Texture).IsAssignableFrom(type) || type == typeof(Sprite))
			{
				Texture2D texture = new Texture2D(2, 2);
				texture.LoadImage(data);
				asset = type == typeof(Sprite) ? Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f)) : texture;
			}
			else
			{
				asset = new TextAsset(data);
			}
			asset.name = Path.GetFileNameWithoutExtension(file);
			if (!type.IsInstanceOfType(asset))
			{
				return null;
			}
			s_loaded[key] = asset;
			return asset;
		}

		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		/// <summary>
		/// The request is already done when it is returned, unlike Unity, where LoadAsync finishes
		/// on a later frame.
		/// </summary>
		public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { m_asset = Load(path, type), m_done = true }; }

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (KeyValuePair<string, Object> entry in new List<KeyValuePair<string, Object>>(s_loaded))
			{
				if (ReferenceEquals(entry.Value, assetToUnload))
				{
					s_loaded.Remove(entry.Key);
				}
			}
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// This drops every cached asset at once, even ones still in use, so the next Load
			// builds a new object. Unity unloads only assets that nothing references, and does so
			// over later frames.
			s_loaded.Clear();
			return new AsyncOperation { m_done = true };
		}

		/// <summary>The file for a Resources path, matching names without regard to case.</summary>
		private static string Locate(string path)
		{
			string dir = Root;
			string[] parts = path.Replace('\\', '/').Trim('/').Split('/');
			for (int i = 0; i < parts.Length; i++)
			{
				if (!Directory.Exists(dir))
				{
					return null;
				}
				string found = null;
				foreach (string entry in Directory.EnumerateFileSystemEntries(dir))
				{
					string name = i < parts.Length - 1 ? Path.GetFileName(entry) : Path.GetFileNameWithoutExtension(entry);
					bool isDir = Directory.Exists(entry);
					if (string.Equals(name, parts[i], StringComparison.OrdinalIgnoreCase) && isDir == (i < parts.Length - 1) && !entry.EndsWith(".meta"))
					{
						found = entry;
						break;
					}
				}
				if (found == null)
				{
					return null;
				}
				dir = found;
			}
			return dir;
		}

		/// <summary>A clip whose length comes from the WAV header (byte rate and data size).</summary>
		private static AudioClip Wav(byte[] data)
		{
			AudioClip clip = new AudioClip();
			int byteRate = 0;
			// Only the length is set and no samples are kept, unlike a Unity AudioClip. After the
			// 12-byte RIFF header, each chunk is an 8-byte header plus its size, so a 88200-byte
			// data chunk at a byte rate of 44100 gives 2 seconds.
			for (int i = 12; i + 8 <= data.Length; i += 8 + BitConverter.ToInt32(data, i + 4))
			{
				string id = Encoding.ASCII.GetString(data, i, 4);
				if (id == "fmt ")
				{
					byteRate = BitConverter.ToInt32(data, i + 16);
				}
				else if (id == "data" && byteRate > 0)
				{
					clip.length = BitConverter.ToInt32(data, i + 4) / (float)byteRate;
					break;
				}
			}
			return clip;
		}
	}

	public sealed class TextAsset : Object
	{
		private readonly byte[] m_bytes;

		internal TextAsset(byte[] bytes) { m_bytes = bytes; }

		public byte[] bytes { get { return m_bytes; } }
		public string text { get { return new StreamReader(new MemoryStream(m_bytes), Encoding.UTF8, true).ReadToEnd(); } }
		public override string ToString() { return text; }
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum RenderTextureFormat { ARGB32 = 0 }
	public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	/// <summary>Knows its size only; there are no pixels here.</summary>
	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
		}

		public TextureFormat format { get; private set; }

		/// <summary>Takes the width and height from a PNG header.</summary>
		public bool LoadImage(byte[] data)
		{
			// Only the size in the IHDR header is read and no pixels are decoded. Anything but a
			// PNG returns false, whereas Unity also accepts JPG.
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
			{
				return false;
			}
			width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			return true;
		}

		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
			return true;
		}

		/// <summary>
		/// These do nothing and GetPixelBilinear always answers white, since no pixels exist here.
		/// Unity reads and writes real pixel data.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void SetPixels(Color[] colors) { }
		public void Apply() { }
		public Color GetPixelBilinear(float u, float v) { return Color.white; }

		/// <summary>A blank opaque PNG of this size.</summary>
		public byte[] EncodeToPNG()
		{
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			MemoryStream header = new MemoryStream();
			header.Write(BigEndian(width), 0, 4);
			header.Write(BigEndian(height), 0, 4);
			header.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5);
			Chunk(png, "IHDR", header.ToArray());
			MemoryStream pixels = new MemoryStream();
			using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Fastest, true))
			{
				byte[] row = new byte[1 + width * 3];
				for (int y = 0; y < height; y++)
				{
					z.Write(row, 0, row.Length);
				}
			}
			Chunk(png, "IDAT", pixels.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static byte[] BigEndian(int v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }

		private static void Chunk(Stream png, string type, byte[] data)
		{
			byte[] typed = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type, 0, 4, typed, 0);
			data.CopyTo(typed, 4);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in typed)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
				}
			}
			png.Write(BigEndian(data.Length), 0, 4);
			png.Write(typed, 0, typed.Length);
			png.Write(BigEndian((int)~crc), 0, 4);
		}
	}

	public sealed class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
		}
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			// The pivot and pixelsPerUnit are ignored, whereas a Unity sprite keeps both.
			return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
		}
	}

	public sealed class Material : Object { }

	public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		private static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		private static readonly List<KeyValuePair<Action, AsyncOperation>> s_loads = new List<KeyValuePair<Action, AsyncOperation>>();

		/// <summary>
		/// These are fixed answers, always playing and always on Linux whatever the host. Unity
		/// reports the real play state and platform.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		/// <summary>$GAME_DATA_DIR, else persistent/ under the working directory (created).</summary>
		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				dir = string.IsNullOrEmpty(dir) ? Path.Combine(Directory.GetCurrentDirectory(), "persistent") : dir;
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		/// <summary>Non-Unity: the builder that LoadLevelAdditiveAsync(name) runs.</summary>
		public static void RegisterScene(string name, Action build) { s_scenes[name] = build; }

		/// <summary>Runs the registered builder at the start of the next frame; the operation is then done.</summary>
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			if (!s_scenes.TryGetValue(levelName, out Action build))
			{
				Debug.LogError("Scene '" + levelName + "' couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			AsyncOperation op = new AsyncOperation();
			s_loads.Add(new KeyValuePair<Action, AsyncOperation>(build, op));
			return op;
		}

		internal static void RunSceneLoads()
		{
			foreach (KeyValuePair<Action, AsyncOperation> load in s_loads.ToArray())
			{
				s_loads.Remove(load);
				try
				{
					load.Key();
				}
				catch (Exception e)
				{
					Life.LogException(e);
				}
				load.Value.m_done = true;
			}
		}
	}

	public static class Caching
	{
		public static bool ready { get { return true; } }
	}

	public static class Screen
	{
		/// <summary>
		/// The size is a fixed 1024 by 768 whatever the window, unlike Unity's Screen, which
		/// reports the real size.
		/// </summary>
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
	}

	/// <summary>The Java bridge, enough for the GL_MAX_TEXTURE_SIZE question: glGetIntegerv answers 4096.</summary>
	public class AndroidJavaObject : IDisposable
	{
		private int m_value;

		public AndroidJavaObject(string className, params object[] args) { }

		/// <summary>
		/// This gives the value that glGetIntegerv stored in this object (4096 after that call), or
		/// the type's default. Unity instead calls the Java method.
		/// </summary>
		public T Call<T>(string methodName, params object[] args) { return m_value is T v ? v : default(T); }
		public void Call(string methodName, params object[] args) { }
		public T Get<T>(string fieldName) { return default(T); }
		public T GetStatic<T>(string fieldName) { return default(T); }
		public void CallStatic(string methodName, params object[] args)
		{
			if (methodName == "glGetIntegerv" && args.Length > 1 && args[1] is AndroidJavaObject buffer)
			{
				buffer.m_value = 4096;
			}
		}
		public T CallStatic<T>(string methodName, params object[] args)
		{
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(methodName) : default(T);
		}
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
