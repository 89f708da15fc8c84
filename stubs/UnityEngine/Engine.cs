// Plain stand-in for the Unity engine: the frame loop (Engine, a non-Unity addition that the player
// drives), the lifecycle messages called by reflection, Time, Input and Debug.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Runs frames: the part of the engine's player loop that the scripts see (non-Unity).</summary>
	public static class Engine
	{
		public const float FrameTime = 1f / 30f;

		/// <summary>Root GameObjects of the scene (not prefab assets), in creation order.</summary>
		public static IEnumerable<GameObject> SceneRoots
		{
			get { return Life.s_objects.Where(go => go.transform.m_parent == null && !go.m_asset && !go.m_destroyed).ToArray(); }
		}

		/// <summary>
		/// One frame: input edges, scene loads, Start, FixedUpdate, Update, coroutines and Invoke timers,
		/// LateUpdate, end-of-frame yields, then the destroys that are due.
		/// </summary>
		public static void Step()
		{
			if (WWW.s_pending > 0)
			{
				System.Threading.Thread.Sleep((int)(FrameTime * 1000));
			}
			Time.Advance();
			Input.Edges();
			Application.RunSceneLoads();
			Life.Starts();
			// FixedUpdate runs exactly once per frame here; Unity runs it zero or more times per
			// frame, once for each fixed timestep that has passed.
			Life.Message("FixedUpdate");
			Life.Starts();
			Life.Message("Update");
			foreach (Coroutine c in Life.s_coroutines.ToArray())
			{
				if (!c.m_done && !c.m_endOfFrame && c.Ready())
				{
					c.Resume();
				}
			}
			Life.Invokes();
			Life.Message("LateUpdate");
			foreach (Coroutine c in Life.s_coroutines.ToArray())
			{
				if (!c.m_done && c.m_endOfFrame)
				{
					c.Resume();
				}
			}
			Life.s_coroutines.RemoveAll(c => c.m_done);
			// Pending destroys are carried out here, after the end-of-frame coroutines have
			// resumed; Unity carries out Destroy after the Update loop and before rendering, so
			// before those coroutines.
			foreach (KeyValuePair<Object, float> d in Life.s_destroys.ToArray())
			{
				if (d.Value <= Time.s_time + 1e-4)
				{
					Life.s_destroys.Remove(d);
					Object.DestroyImmediate(d.Key);
				}
			}
			Life.s_behaviours.RemoveAll(b => b.m_destroyed);
		}
	}

	/// <summary>Lifecycle bookkeeping: every object, behaviour, coroutine, timer and pending destroy.</summary>
	internal static class Life
	{
		internal sealed class Invocation
		{
			public MonoBehaviour m_owner;
			public string m_method;
			public double m_due;
		}

		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static readonly List<Behaviour> s_behaviours = new List<Behaviour>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> s_invokes = new List<Invocation>();
		internal static readonly List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
		private static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>A parameterless instance method of any access level, searching base classes.</summary>
		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (s_methods.TryGetValue((type, name), out MethodInfo found))
			{
				return found;
			}
			for (Type t = type; t != null && t != typeof(Behaviour) && found == null; t = t.BaseType)
			{
				found = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
					m => m.Name == name && m.GetParameters().Length == 0);
			}
			s_methods[(type, name)] = found;
			return found;
		}

		/// <summary>Calls a message if the script has it; an exception is printed and the game goes on.</summary>
		internal static void Call(Behaviour b, string message)
		{
			MethodInfo m = FindMethod(b.GetType(), message);
			if (m == null)
			{
				return;
			}
			try
			{
				// A message written as an iterator, such as IEnumerator Start, is only called here
				// and the returned enumerator is dropped, so its body never runs; Unity runs such
				// a Start as a coroutine.
				m.Invoke(b, null);
			}
			catch (TargetInvocationException e)
			{
				LogException(e.InnerException ?? e);
			}
		}

		internal static void LogException(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null)
			{
				e = e.InnerException;
			}
			MethodBase top = new System.Diagnostics.StackTrace(e, false).GetFrame(0)?.GetMethod();
			string at = top == null ? "" : " at " + top.DeclaringType?.FullName + "." + top.Name;
			Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message.Replace('\n', ' ') + at);
		}

		/// <summary>Awake once, then OnEnable when enabled and active.</summary>
		internal static void Wake(Behaviour b)
		{
			if (!b.m_awoken)
			{
				b.m_awoken = true;
				Call(b, "Awake");
			}
			if (b.m_enabled && !b.m_onEnabled && !b.m_destroyed && b.gameObject.activeInHierarchy)
			{
				b.m_onEnabled = true;
				Call(b, "OnEnable");
			}
		}

		internal static void Disable(Behaviour b)
		{
			if (b.m_onEnabled)
			{
				b.m_onEnabled = false;
				Call(b, "OnDisable");
			}
		}

		/// <summary>After an object's active state or parent changed: wake or disable its hierarchy.</summary>
		internal static void Changed(GameObject go, bool wasActive)
		{
			bool now = go.activeInHierarchy;
			if (now && !wasActive)
			{
				Activate(go);
			}
			else if (wasActive && !now)
			{
				Deactivate(go);
			}
		}

		internal static void Activate(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				if (!go.activeInHierarchy)
				{
					return;
				}
				if (c is Behaviour b && !b.m_destroyed)
				{
					Wake(b);
				}
			}
			foreach (Transform child in go.transform.m_children.ToArray())
			{
				if (child.gameObject.activeInHierarchy)
				{
					Activate(child.gameObject);
				}
			}
		}

		/// <summary>OnDisable for the hierarchy; its coroutines stop.</summary>
		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				if (c is Behaviour b)
				{
					Disable(b);
					(b as MonoBehaviour)?.Stop(null);
				}
			}
			foreach (Transform child in go.transform.m_children.ToArray())
			{
				if (child.gameObject.m_activeSelf && !child.gameObject.m_destroyed)
				{
					Deactivate(child.gameObject);
				}
			}
		}

		internal static void Starts()
		{
			foreach (Behaviour b in s_behaviours.ToArray())
			{
				if (b.m_onEnabled && !b.m_started && !b.m_destroyed)
				{
					b.m_started = true;
					Call(b, "Start");
				}
			}
		}

		internal static void Message(string message)
		{
			foreach (Behaviour b in s_behaviours.ToArray())
			{
				if (b.m_onEnabled && b.m_started && !b.m_destroyed)
				{
					Call(b, message);
				}
			}
		}

		internal static void Invokes()
		{
			foreach (Invocation i in s_invokes.ToArray())
			{
				if (i.m_due > Time.s_time + 1e-4 || !s_invokes.Contains(i))
				{
					continue;
				}
				s_invokes.Remove(i);
				if (i.m_owner == null)
				{
					continue;
				}
				if (FindMethod(i.m_owner.GetType(), i.m_method) == null)
				{
					Debug.LogError("Trying to Invoke method: " + i.m_owner.GetType().Name + "." + i.m_method + " couldn't be called.");
				}
				Call(i.m_owner, i.m_method);
			}
		}
	}

	public static class Time
	{
		internal static double s_time;

		public static float time { get { return (float)s_time; } }
		public static float deltaTime { get; private set; }
		public static int frameCount { get; private set; }

		internal static void Advance()
		{
			frameCount++;
			// Every frame lasts exactly FrameTime of game time in this stub, whereas Unity's
			// deltaTime follows the measured length of the previous frame.
			deltaTime = Engine.FrameTime;
			s_time += deltaTime;
		}
	}

	/// <summary>Mouse and keys as held by the player (setters are non-Unity); Down/Up are per-frame edges.</summary>
	public static class Input
	{
		private static bool s_held, s_wasHeld, s_down, s_up;
		private static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>(), s_lastKeys = new HashSet<KeyCode>(), s_keysDown = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; private set; }
		public static bool multiTouchEnabled { get; set; }
		/// <summary>
		/// Always zero here, and touches is always empty; Unity reports the fingers currently on
		/// the screen.
		/// </summary>
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }

		/// <summary>
		/// Only button 0 is tracked, so buttons 1 and 2 always read false in this stub, whereas
		/// Unity reports them as well.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && s_held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_up; }
		public static bool GetKeyDown(KeyCode key) { return s_keysDown.Contains(key); }

		public static void SetMousePosition(Vector3 p) { mousePosition = p; }
		public static void SetMouseButton(bool held) { s_held = held; }
		public static void SetKey(KeyCode key, bool held)
		{
			if (held)
			{
				s_keys.Add(key);
			}
			else
			{
				s_keys.Remove(key);
			}
		}

		internal static void Edges()
		{
			s_down = s_held && !s_wasHeld;
			s_up = !s_held && s_wasHeld;
			s_wasHeld = s_held;
			s_keysDown.Clear();
			s_keysDown.UnionWith(s_keys.Except(s_lastKeys));
			s_lastKeys.Clear();
			s_lastKeys.UnionWith(s_keys);
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		Mouse0 = 323, Mouse1, Mouse2
	}

	/// <summary>One line each to standard output.</summary>
	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(Line(message)); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + Line(message)); }
		public static void LogError(object message) { Console.WriteLine("Error: " + Line(message)); }
		public static void LogException(Exception exception) { Life.LogException(exception); }

		private static string Line(object message)
		{
			return (message == null ? "Null" : message.ToString()).Replace("\r", "").Replace('\n', ' ');
		}
	}
}
