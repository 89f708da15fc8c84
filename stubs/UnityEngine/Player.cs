// Plain stand-in for the Unity engine's player: runs frames, feeds typed commands as input (clicks,
// drags, typing, keys, swipes) and lists what is on screen. The commands are those of DESIGN.md "The start".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class Player
	{
		private const int MoveFrames = 5;
		private static bool s_quit;

		// Reads commands from the file args[0], else from standard input, until the end or quit.
		public static void Run(string[] args)
		{
			TextReader reader = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
			s_quit = false;
			string line;
			while (!s_quit && (line = reader.ReadLine()) != null)
			{
				int comment = line.IndexOf('#');
				line = (comment >= 0 ? line.Substring(0, comment) : line).Trim();
				if (line.Length > 0)
				{
					Execute(line);
				}
			}
		}

		// Runs one command; the game advances only as the command says.
		public static void Execute(string line)
		{
			Console.WriteLine("> " + line);
			string[] words = line.Trim().Split((char[])null, 3, StringSplitOptions.RemoveEmptyEntries);
			string arg = words.Length > 1 ? words[1] : string.Empty;
			float seconds;
			KeyCode key;
			GameObject target;
			switch (words.Length > 0 ? words[0] : string.Empty)
			{
				case "wait":
					if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
					{
						Wait(seconds);
					}
					else
					{
						Console.WriteLine("! wait needs seconds");
					}
					break;
				case "click":
					if ((target = Reachable(arg)) != null)
					{
						Click(target);
					}
					break;
				case "drag":
					GameObject drop;
					if ((target = Reachable(arg)) != null && (drop = Reachable(words.Length > 2 ? words[2].Trim() : string.Empty)) != null)
					{
						Drag(target, drop);
					}
					break;
				case "type":
					if ((target = Reachable(arg)) != null)
					{
						Type(target, words.Length > 2 ? words[2].Trim() : string.Empty);
					}
					break;
				case "key":
					if (Enum.TryParse(arg, true, out key))
					{
						Input.SetKey(key, true);
						Engine.Step();
						Input.SetKey(key, false);
						Engine.Step();
					}
					else
					{
						Console.WriteLine("! unknown key " + arg);
					}
					break;
				case "swipe":
					Swipe(arg);
					break;
				case "show":
					Console.Write(Show());
					break;
				case "quit":
					s_quit = true;
					break;
				default:
					Console.WriteLine("! unknown command " + line);
					break;
			}
		}

		// Advances the game by that much time, one frame per 1/30 s (at least one frame for any time).
		public static void Wait(float seconds)
		{
			int frames = seconds > 0f ? Math.Max(1, (int)Math.Round(seconds / Engine.FrameTime)) : 0;
			for (int i = 0; i < frames; i++)
			{
				Engine.Step();
			}
		}

		// The active objects under each Canvas, one a line, indented by depth.
		public static string Show()
		{
			StringBuilder text = new StringBuilder();
			foreach (GameObject root in Engine.SceneRoots.ToList())
			{
				ShowCanvases(root.transform, text);
			}
			return text.ToString();
		}

		private static void ShowCanvases(Transform t, StringBuilder text)
		{
			if (!t.gameObject.activeInHierarchy)
			{
				return;
			}
			if (t.GetComponent<Canvas>() != null)
			{
				ShowTree(t, 0, text);
				return;
			}
			foreach (Transform child in t)
			{
				ShowCanvases(child, text);
			}
		}

		private static void ShowTree(Transform t, int depth, StringBuilder text)
		{
			if (!t.gameObject.activeSelf)
			{
				return;
			}
			text.Append(' ', depth * 2).Append(t.name);
			Text label = t.GetComponent<Text>();
			if (label != null)
			{
				text.Append(" \"").Append(label.text.Replace("\n", "\\n")).Append('"');
			}
			Button button = t.GetComponent<Button>();
			if (button != null)
			{
				text.Append(button.enabled && button.IsInteractable() ? " [Button]" : " [Button off]");
			}
			InputField input = t.GetComponent<InputField>();
			if (input != null)
			{
				text.Append(" input=\"").Append(input.text).Append('"');
			}
			text.Append('\n');
			foreach (Transform child in t)
			{
				ShowTree(child, depth + 1, text);
			}
		}

		#region Targets

		private static string PathOf(Transform t)
		{
			return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
		}

		private static void Collect(Transform t, string[] names, List<GameObject> found)
		{
			Transform p = t;
			int i = names.Length - 1;
			for (; i >= 0 && p != null && p.name == names[i]; i--)
			{
				p = p.parent;
			}
			if (i < 0)
			{
				found.Add(t.gameObject);
			}
			foreach (Transform child in t)
			{
				Collect(child, names, found);
			}
		}

		// The one active object whose path ends with the target path, else null after a "! " line.
		private static GameObject Find(string target)
		{
			List<GameObject> matches = new List<GameObject>();
			foreach (GameObject root in Engine.SceneRoots.ToList())
			{
				Collect(root.transform, target.Split('/'), matches);
			}
			List<GameObject> active = matches.Where(go => go.activeInHierarchy).ToList();
			if (active.Count == 1)
			{
				return active[0];
			}
			if (target.Length == 0)
			{
				Console.WriteLine("! no target given");
			}
			else if (active.Count > 1)
			{
				Console.WriteLine("! ambiguous target " + target + ": " + string.Join(", ", active.Select(go => PathOf(go.transform))));
			}
			else
			{
				Console.WriteLine(matches.Count > 0 ? "! target " + target + " is inactive" : "! no target " + target);
			}
			return null;
		}

		// The target if a pointer could reach it: under no CanvasGroup that blocks no raycasts and under
		// no Canvas whose GraphicRaycaster is off.
		private static GameObject Reachable(string target)
		{
			GameObject go = Find(target);
			for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
			{
				CanvasGroup group = t.GetComponent<CanvasGroup>();
				GraphicRaycaster raycaster = t.GetComponent<GraphicRaycaster>();
				if (group != null && !group.blocksRaycasts)
				{
					Console.WriteLine("! target " + target + " is under " + t.name + " that blocks no raycasts");
					return null;
				}
				if (raycaster != null && !raycaster.enabled)
				{
					Console.WriteLine("! target " + target + " is under " + t.name + " whose GraphicRaycaster is off");
					return null;
				}
			}
			return go;
		}

		#endregion

		#region Input

		// Presses on the target as the engine's event system does: the selection is dropped unless the
		// press is on it, pointer down goes to the nearest handler (else the nearest click handler
		// becomes the pressed object), then a frame runs with the mouse button down.
		private static PointerEventData Press(GameObject target)
		{
			Vector3 position = target.transform.position;
			PointerEventData data = new PointerEventData(EventSystem.current);
			data.position = data.pressPosition = position;
			Input.SetMousePosition(position);
			Input.SetMouseButton(true);
			EventSystem system = EventSystem.current;
			Selectable selectable = target.GetComponentInParent<Selectable>();
			if (system != null && (selectable == null || system.currentSelectedGameObject != selectable.gameObject))
			{
				system.SetSelectedGameObject(null);
			}
			data.pointerPress = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
			if (data.pointerPress == null)
			{
				data.pointerPress = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
			}
			data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
			Engine.Step();
			return data;
		}

		// Pointer up to the pressed object, and a click when that is the target's click handler.
		private static void Click(GameObject target)
		{
			PointerEventData data = Press(target);
			Input.SetMouseButton(false);
			ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
			if (data.pointerPress != null && data.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(target))
			{
				ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
			}
			Engine.Step();
		}

		// Press, begin drag, move to the drop over a few frames, then drop on it and end the drag.
		private static void Drag(GameObject target, GameObject drop)
		{
			if (ExecuteEvents.GetEventHandler<IDragHandler>(target) == null)
			{
				Console.WriteLine("! " + target.name + " cannot be dragged");
				return;
			}
			PointerEventData data = Press(target);
			if (data.pointerPress != data.pointerDrag)
			{
				ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
				data.pointerPress = null;
			}
			ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
			Vector3 from = data.position;
			Vector3 to = drop.transform.position;
			for (int i = 1; i <= MoveFrames; i++)
			{
				Vector3 position = Vector3.Lerp(from, to, (float)i / MoveFrames);
				data.delta = position - (Vector3)data.position;
				data.position = position;
				Input.SetMousePosition(position);
				if (i == MoveFrames)
				{
					Enter(target, drop, data);
				}
				ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
				Engine.Step();
			}
			Input.SetMouseButton(false);
			ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
			ExecuteEvents.ExecuteHierarchy(drop, data, ExecuteEvents.dropHandler);
			ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
			Engine.Step();
		}

		// Pointer enter on the drop and its parents below the first one that also holds the dragged object.
		private static void Enter(GameObject dragged, GameObject drop, PointerEventData data)
		{
			for (Transform t = drop.transform; t != null && !Holds(t, dragged.transform); t = t.parent)
			{
				ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
			}
		}

		private static bool Holds(Transform parent, Transform t)
		{
			for (; t != null; t = t.parent)
			{
				if (t == parent)
				{
					return true;
				}
			}
			return false;
		}

		private static void Type(GameObject target, string text)
		{
			InputField field = target.GetComponentInParent<InputField>();
			if (field == null)
			{
				Console.WriteLine("! " + target.name + " has no InputField");
				return;
			}
			if (EventSystem.current != null)
			{
				EventSystem.current.SetSelectedGameObject(field.gameObject);
			}
			field.text = text;
		}

		// A press at the screen centre, a move of 300 pixels over a few frames, and a release.
		private static void Swipe(string direction)
		{
			Vector3 move;
			switch (direction)
			{
				case "left": move = new Vector3(-300f, 0f, 0f); break;
				case "right": move = new Vector3(300f, 0f, 0f); break;
				case "up": move = new Vector3(0f, 300f, 0f); break;
				case "down": move = new Vector3(0f, -300f, 0f); break;
				default:
					Console.WriteLine("! swipe needs left, right, up or down");
					return;
			}
			Vector3 centre = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
			Input.SetMousePosition(centre);
			Input.SetMouseButton(true);
			Engine.Step();
			for (int i = 1; i <= MoveFrames; i++)
			{
				Input.SetMousePosition(centre + move * ((float)i / MoveFrames));
				Engine.Step();
			}
			Input.SetMouseButton(false);
			Engine.Step();
		}

		#endregion
	}
}
