/*
 * Builds the puppy programming prefabs and screens in code through the Build helpers.
 * RegisterProgrammingPrefabs makes the command, puppy, loop, grid-item, effect and level-object
 * prefabs. BuildProgrammingScreens then lays out three things on the given canvas: the level panel
 * with its footer program bar, the commands help panel and the recap panel. Two Resources.Load
 * paths in BuildProgrammingScreens match names that RegisterProgrammingPrefabs gives to
 * Build.Prefab. CommandTutorials pairs each Command after the first with an entry of
 * s_commandCharacters by position.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Puppy programming: the level panel with its program bar, the commands help, the recap, and the
/// prefabs the panel and the levels load.
/// </summary>
public static partial class MainScene
{
	/// <summary>
	/// Stands in for the loop prefab's appear animation, which brings in the two resize handles that
	/// LoopCommand hides while it wakes.
	/// </summary>
	private class LoopHandlesAnimation : MonoBehaviour
	{
		private void Start()
		{
			// The true argument includes inactive children. Without it the hidden handles would
			// not be found and would stay off.
			foreach (UIDragHandler handle in GetComponentsInChildren<UIDragHandler>(true))
			{
				handle.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Program slots: x as LoopCommand places its frames (-331.2 + 95 i, 118.2 in the footer).
	/// </summary>
	private const float SlotStartX = -331.2f;
	private const float SlotStartY = 118.2f;
	/// <summary>
	/// A spacing of 95 against a slot width of 90 leaves a 5-unit gap. Slot 0 sits at x -331.2,
	/// slot 1 at -236.2 and slot 3 at -46.2.
	/// </summary>
	private const float SlotSpacing = 95f;

	/// <summary>
	/// Who introduces each command, in Command order after None.
	/// </summary>
	private static readonly Character.CharacterName[] s_commandCharacters = {
		Character.CharacterName.Nancy, Character.CharacterName.Nancy, Character.CharacterName.Nancy, Character.CharacterName.Nancy,
		Character.CharacterName.Nancy, Character.CharacterName.George, Character.CharacterName.George, Character.CharacterName.Nancy,
		Character.CharacterName.Nancy, Character.CharacterName.Nancy, Character.CharacterName.Nancy, Character.CharacterName.Nancy,
		Character.CharacterName.Nancy, Character.CharacterName.Bess, Character.CharacterName.Bess };

	static partial void RegisterProgrammingPrefabs()
	{
		// Command buttons are 90 by 90, a little shorter than the 90 by 120 program slots built in
		// BuildProgrammingScreens.
		GameObject command = Build.Prefab("Command", "Command", typeof(Image), typeof(Button), typeof(CanvasGroup), typeof(CommandButton));
		((RectTransform)command.transform).sizeDelta = new Vector2(90f, 90f);
		Build.Image("image", command.transform);
		Build.Wire(command.GetComponent<CommandButton>());

		GameObject puppy = Build.Prefab("Puppy", "Puppy", typeof(Animator), typeof(Puppy));
		((RectTransform)puppy.transform).sizeDelta = new Vector2(120f, 120f);
		Build.Image("image", puppy.transform);

		GameObject loop = Build.Prefab("LoopCommand", "LoopCommand", typeof(Image), typeof(LoopCommand), typeof(LoopHandlesAnimation));
		// There are two handles: id 0 is named leftUIDragHandler and id 1 rightUIDragHandler, and
		// each handle's ID is set to match its name.
		for (int id = 0; id < 2; id++)
		{
			UIDragHandler handle = Build.Node(id == 0 ? "leftUIDragHandler" : "rightUIDragHandler", loop.transform, typeof(Image), typeof(UIDragHandler)).GetComponent<UIDragHandler>();
			handle.ID = id;
		}
		// The loop count text starts at 1 and sits inside its button rather than on the loop
		// itself.
		Build.Text("loopText", Build.Button("loopCountButton", loop.transform).transform, "1");
		Build.Button("deleteButton", loop.transform);
		Build.Wire(loop.GetComponent<LoopCommand>());

		Build.Prefab("AnimatedFinger", "AnimatedFinger", typeof(Image));
		Build.Prefab("prefabs/particles/StarCollectEffect", "StarCollectEffect", typeof(ParticleSystem), typeof(DestroyParticleOnComplete));

		GameObject gridItem = Build.Prefab("prefabs/PuppyCommandGridItem", "PuppyCommandGridItem", typeof(Image), typeof(PuppyCommandGridItem));
		Build.Node("iconContainer", gridItem.transform);
		Build.Image("lock", gridItem.transform);
		Build.Text("text", gridItem.transform);
		Build.Wire(gridItem.GetComponent<PuppyCommandGridItem>());

		Build.Prefab("game_objects/StarCollectible", "StarCollectible", typeof(Image));
		Build.Prefab("game_objects/KickBox", "KickBox", typeof(Image), typeof(KickableObject));
		Build.Prefab("game_objects/KickableBall", "KickableBall", typeof(Image), typeof(KickableBall));
		Build.Prefab("game_objects/PushableObject", "PushableObject", typeof(Image), typeof(PushableObject));
		Build.Prefab("game_objects/ActivatableElevator", "ActivatableElevator", typeof(Image), typeof(ActivatableElevator));
		Build.Prefab("game_objects/LoopTutorial", "LoopTutorial", typeof(LoopTutorial));
	}

	static partial void BuildProgrammingScreens(Transform canvas)
	{
		ProgrammingPanel panel = Build.Panel<ProgrammingPanel>("ProgrammingPanel", canvas);
		((RectTransform)panel.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
		Build.Node("scrollTransform", panel.transform);
		Build.Text("levelNumberTextField", Build.Node("levelNumberContainer", panel.transform).transform);
		foreach (string name in new[] { "backButton", "optionsButton", "cameraButton", "commandListButton" })
		{
			Build.Button(name, panel.transform);
		}

		Transform footer = Build.Node("footerCanvasGroup", panel.transform, typeof(CanvasGroup)).transform;
		((RectTransform)footer).anchoredPosition = new Vector2(Screen.width / 2f, 0f);
		Transform commandBar = Build.Node("commandBarTransform", footer).transform;
		((RectTransform)commandBar).anchoredPosition = new Vector2(0f, 40f);
		Build.Node("programBarGrid", footer, typeof(GridLayoutGroup));
		Transform slots = Build.Node("programBarSlots", footer).transform;
		// There is one slot per allowed command, and Index matches the position, so slot i sits at
		// SlotStartX + i * SlotSpacing.
		for (int i = 0; i < ProgrammingPanel.MaxCommandCount; i++)
		{
			CommandSlot slot = Build.Node("slot" + i, slots, typeof(Image), typeof(CommandSlot)).GetComponent<CommandSlot>();
			slot.Index = i;
			RectTransform slotRect = (RectTransform)slot.transform;
			slotRect.anchoredPosition = new Vector2(SlotStartX + i * SlotSpacing, SlotStartY);
			slotRect.sizeDelta = new Vector2(90f, 120f);
		}
		Image overlay = Build.Image("currentCommandOverlay", footer);
		CurrentCommandHighlight highlight = overlay.gameObject.AddComponent<CurrentCommandHighlight>();
		// Both highlight sprites are 90 by 120, the same size as a slot.
		Build.Set(highlight, "m_defaultImage", Build.Sprite("commandHighlight", 90, 120));
		Build.Set(highlight, "m_errorImage", Build.Sprite("commandHighlightError", 90, 120));
		Build.Node("emptyCommand", footer);
		Build.Button("trashButton", footer);
		Build.Button("puppyActionButton", footer);
		Build.Image("loopImage", Build.Button("loopButton", footer).transform);
		Build.Node("popupTransform", panel.transform);
		Build.Add<ProgrammingTutorial>("programmingTutorial", panel.transform);

		// The loop sprites share the 90 by 120 slot size.
		Build.Set(panel, "m_loopOffSprite", Build.Sprite("loopOff", 90, 120));
		Build.Set(panel, "m_loopOnSprite", Build.Sprite("loopOn", 90, 120));
		// This load and the grid-item load below use the same paths that
		// RegisterProgrammingPrefabs gives to Build.Prefab.
		Build.Set(panel, "m_starCollectEffect", Resources.Load("prefabs/particles/StarCollectEffect"));
		Build.Set(panel, "m_commandTutorialData", CommandTutorials());
		// Wire runs only after every named child and field of the panel has been set up.
		Build.Wire(panel);

		ProgrammingCommandsPanel commands = Build.Panel<ProgrammingCommandsPanel>("ProgrammingCommandsPanel", canvas);
		Build.Image("overlay", commands.transform);
		Transform container = Build.Node("container", commands.transform).transform;
		Build.Node("iconContainer", container);
		Build.Button("closeButton", container);
		Build.Set(commands, "m_gridItemPrefab", Resources.Load("prefabs/PuppyCommandGridItem"));
		Build.Wire(commands);

		Build.Wire(RecapPanel<ProgrammingRecapPanel>("ProgrammingRecapPanel", canvas));
	}

	/// <summary>
	/// Each command's help: its character, voice clip nd_pp_command_(name) and line
	/// PUPPY_COMMAND_TUTORIAL_(NAME).
	/// </summary>
	private static CommandTutorialData[] CommandTutorials()
	{
		Command[] commands = (Command[])Enum.GetValues(typeof(Command));
		// The array has one entry fewer than the enum values, since the first value is skipped.
		// s_commandCharacters needs at least that many entries, or the lookup at index i goes out
		// of range.
		CommandTutorialData[] data = new CommandTutorialData[commands.Length - 1];
		for (int i = 0; i < data.Length; i++)
		{
			// Enum.GetValues lists values in order of their underlying numbers, so commands[i + 1]
			// pairs with s_commandCharacters[i].
			Command command = commands[i + 1];
			data[i] = new CommandTutorialData();
			Build.Set(data[i], "m_command", command);
			Build.Set(data[i], "m_character", s_commandCharacters[i]);
			// For a value named AbC this gives nd_pp_command_abc here and
			// PUPPY_COMMAND_TUTORIAL_ABC on the next line.
			Build.Set(data[i], "m_voClipName", "nd_pp_command_" + command.ToString().ToLower());
			Build.Set(data[i], "m_stringId", "PUPPY_COMMAND_TUTORIAL_" + command.ToString().ToUpper());
		}
		return data;
	}
}
