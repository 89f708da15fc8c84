/*
 * Builds the chapter and page pickers, the story panel, the two naming panels and the
 * game-complete panel inactive under the Main canvas, and fills each panel's fields with
 * Build.Wire once its children exist. It also adds the expansion download panel to the preload
 * scene and hands it to PreloadPanel.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Chapter and page selection, the puppy-naming story, the end of the game, and the preload
/// scene's expansion download panel.
/// </summary>
public static partial class MainScene
{
	static partial void BuildChapterScreens(Transform canvas)
	{
		ChapterSelectPanel chapterSelect = Build.Panel<ChapterSelectPanel>("ChapterSelectPanel", canvas);
		Build.Node("art", chapterSelect.transform, typeof(Image), typeof(CodeScrollAnimation));
		Transform chapterButtons = Build.Node("chapterButtons", chapterSelect.transform).transform;
		// There are six chapter buttons, chapter1 to chapter6, and each gets its text and lock
		// children before Wire so it can find them. m_chapterIndex is zero-based, so chapter1 gets
		// 0.
		for (int i = 0; i < 6; i++)
		{
			GameObject button = Build.Node("chapter" + (i + 1), chapterButtons, typeof(Image), typeof(Button));
			Build.Text("text", button.transform);
			Build.Image("lock", button.transform);
			ChapterButton chapterButton = button.AddComponent<ChapterButton>();
			Build.Set(chapterButton, "m_chapterIndex", i);
			Build.Wire(chapterButton);
		}
		Build.MenuButton("backButton", chapterSelect.transform, "MENU_BACK");
		Build.MenuButton("cluebookButton", chapterSelect.transform, "MENU_CLUEBOOK");
		Build.MenuButton("optionsButton", chapterSelect.transform, "MENU_OPTIONS");
		Build.MenuButton("charmsButton", chapterSelect.transform, "MENU_CHARMS");
		// Wire runs last, after every child exists. Its search checks direct children before going
		// deeper, so a field matches the panel's own child before any nested node with the same
		// name.
		Build.Wire(chapterSelect);

		PageSelectPanel pageSelect = Build.Panel<PageSelectPanel>("PageSelectPanel", canvas);
		Build.Text("chapterText", pageSelect.transform);
		Transform pageButtons = Build.Node("pageButtons", pageSelect.transform).transform;
		for (int i = 0; i < 6; i++)
		{
			// The page buttons show plain text "1" to "6", not string ids.
			Build.Button("page" + (i + 1), pageButtons, (i + 1).ToString());
		}
		Build.MenuButton("backButton", pageSelect.transform, "MENU_BACK");
		Build.Wire(pageSelect);

		StoryPanel story = Build.Panel<StoryPanel>("StoryPanel", canvas);
		Build.Label("text", story.transform, "STORY_PUPPY_INTRO");
		Build.MenuButton("continueButton", story.transform, "MENU_CONTINUE");
		Build.Wire(story);

		NamePanel<NamePuppyPanel>("NamePuppyPanel", canvas, "NAME_PUPPY_PROMPT");
		NamePanel<NamePlayerPanel>("NamePlayerPanel", canvas, "NAME_PLAYER_PROMPT");

		GameCompletePanel complete = Build.Panel<GameCompletePanel>("GameCompletePanel", canvas);
		Build.Label("title", complete.transform, "GAME_COMPLETE_TITLE");
		Build.Text("nameText", complete.transform);
		Transform buttons = Build.Node("hideForSnapshot", complete.transform).transform;
		ChapterOnClick(Build.MenuButton("nextButton", buttons, "MENU_NEXT"), complete, "OnNextButtonClick");
		ChapterOnClick(Build.MenuButton("snapshotButton", buttons, "MENU_PHOTO"), complete, "OnSnapshotButtonClick");
		Build.Wire(complete);
	}

	/// <summary>
	/// The expansion download panel waits inactive until PreloadPanel shows it.
	/// </summary>
	static partial void BuildPreloadScreens(Transform canvas, PreloadPanel preload)
	{
		// The preload canvas is still inactive here, so nothing wakes on creation. Switching the
		// panel off keeps it hidden when BuildPreload later activates the canvas.
		GameObject panel = Build.Node("ObbDownloadPanel", canvas);
		panel.SetActive(false);
		Build.Text("text", panel.transform, "Downloading game data...");
		// BuildPreload has already wired PreloadPanel before calling here, so this panel is handed
		// to its field directly.
		Build.Set(preload, "m_ObbDownloadPanel", panel.AddComponent<ObbDownloadPanel>());
	}

	private static void NamePanel<T>(string name, Transform canvas, string promptId) where T : Component
	{
		T panel = Build.Panel<T>(name, canvas);
		Build.Label("prompt", panel.transform, promptId);
		Build.Input("nameInput", panel.transform);
		Build.MenuButton("confirmButton", panel.transform, "MENU_OK");
		Build.Wire(panel);
	}

	/// <summary>
	/// A click listener on a method by name, as the engine's inspector would serialize it (it may be
	/// private).
	/// </summary>
	private static void ChapterOnClick(Button button, Component target, string method)
	{
		// Non-public instance methods are found too, so a private click handler works. The lookup
		// happens once, at wiring time, not on each click.
		MethodInfo info = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		button.onClick.AddListener(() => info.Invoke(target, null));
	}
}
