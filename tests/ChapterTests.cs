/*
 * Drives the game from the title with text scripts of waits, clicks, typing, drags and shows, run
 * by Harness.Play against a data dir, then checks the printed panel trees, output lines and
 * save.json. The job tests craft their saves with SavedDir and Pages and chain the ToChapters and
 * ToPages prefixes, which the dress-up tests also reuse. The rule class instead sets
 * ChapterManager and PanelManager state directly in the booted game shared by the Game collection.
 * Each rule test therefore undoes the panels, completion and flags it changed before returning.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Issue 4 jobs through the start: chapter select, page select, puppy naming, game completion.
/// </summary>
public class ChapterJobTests
{
	/// <summary>
	/// Shared script prefix that reaches the chapter select; ToPages and the dress-up ToDressUp
	/// build on it, so changing its waits shifts every later timing.
	/// </summary>
	internal const string ToChapters = "wait 3\nclick TitlePanel/playButton\nwait 1.5\n";
	internal const string ToPages = ToChapters + "click chapter1\n";

	/// <summary>
	/// A data dir whose save has these chapters' pages completed (the rest of the save is fresh).
	/// </summary>
	internal static string SavedDir(string extra, params bool[][] chapters)
	{
		string dir = Harness.NewDataDir();
		// Each bool array becomes one chapter entry, in order: SavedDir("", new[] { true, false })
		// writes {"chapters":[{"pagesCompleted":[true,false]}]}, and chapters past the arrays
		// given are absent from the save.
		string list = string.Join(",", chapters.Select(c => "{\"pagesCompleted\":[" + string.Join(",", c.Select(b => b ? "true" : "false")) + "]}"));
		// extra is pasted raw in front of the chapters key, so a non-empty one must end with a
		// comma, as the puppyName prefix below does.
		File.WriteAllText(Path.Combine(dir, "save.json"), "{" + extra + "\"chapters\":[" + list + "]}");
		return dir;
	}

	private static bool[] Pages(int count, params int[] open)
	{
		// True marks a completed page and the indexes in open stay false: Pages(6, 0) gives
		// [false, true, true, true, true, true], Pages(3, 2) gives [true, true, false].
		return Enumerable.Range(0, count).Select(i => !open.Contains(i)).ToArray();
	}

	[Fact]
	public void ChapterSelectOpensOnlyChapterOneAndItsPanels()
	{
		// The asserts read the shows in script order: index 0 is the chapter select, 1 to 3 the
		// options, charms and clue book panels, 4 the title screen after back.
		string[] shows = Harness.Shows(Harness.Play(ToChapters + "show\n"
			+ "click ChapterSelectPanel/optionsButton\nshow\nclick TitleOptionsPanel/backButton\n"
			+ "click ChapterSelectPanel/charmsButton\nshow\nclick CharmsPanel/backButton\n"
			+ "click ChapterSelectPanel/cluebookButton\nwait 1\nshow\nclick CluebookPanel/closeButton\nwait 1\n"
			+ "click ChapterSelectPanel/backButton\nwait 1.5\nshow\n"));
		// On a fresh save only chapter 1 is interactable; the later chapter buttons are drawn but
		// off.
		Assert.Contains("chapter1 [Button]", shows[0]);
		Assert.Contains("chapter2 [Button off]", shows[0]);
		Assert.Contains("chapter6 [Button off]", shows[0]);
		Assert.Contains("TitleOptionsPanel", shows[1]);
		Assert.Contains("CharmsPanel", shows[2]);
		Assert.Contains("CluebookPanel", shows[3]);
		Assert.Contains("TitlePanel", shows[4]);
		Assert.DoesNotContain("ChapterSelectPanel", shows[4]);
	}

	[Fact]
	public void PagesOpenInOrderAndTheLastPageOpensTheNextChapter()
	{
		// Every page of chapter 1 but the first is done, so finishing the dress-up page ends it.
		string dir = SavedDir("", Pages(6, 0));
		// The three clicks after the dress-up panel appears close its tutorial, press Done and
		// leave the recap, which completes page 1 and opens page 2.
		string output = Harness.Play(ToPages + "show\nclick page1\nwait 0.3\nshow\nwait 1.2\nshow\n"
			+ "click closeButton\nclick DressUpPanel/doneButton\nclick hideDuringSnapshot/doneButton\nwait 1.5\nshow\n"
			+ "click page2\nwait 1.5\nshow\nclick PageSelectPanel/backButton\nshow\n", dir);
		string[] shows = Harness.Shows(output);
		// page2 stays off until page 1 is done, while page3 is playable because page 2 is saved as
		// done; shows[1] at 0.3 seconds catches the transition before the dress-up panel at 1.5.
		Assert.Contains("page1 [Button]", shows[0]);
		Assert.Contains("page2 [Button off]", shows[0]);
		Assert.Contains("page3 [Button]", shows[0]);
		Assert.Contains("TransitionPanel", shows[1]);
		Assert.Contains("DressUpPanel", shows[2]);
		Assert.Contains("Music: dress_up_theme", output);
		Assert.Contains("page2 [Button]", shows[3]);
		Assert.Contains("HiddenObjectPanel", shows[4]);
		Assert.Contains("Music: hidden_object_theme", output);
		// A second run on the same dir proves the completion reached the save: all six chapter 1
		// pages done unlocks chapter 2.
		Assert.Contains("chapter2 [Button]", Harness.Play(ToChapters + "show\n", dir));
	}

	[Fact]
	public void FirstProgrammingPageAsksThePuppysName()
	{
		// Only page 6 is open, so the story plays first and the programming panel waits until a
		// name is confirmed.
		string dir = SavedDir("", Pages(6, 5));
		string[] shows = Harness.Shows(Harness.Play(ToPages + "click page6\nwait 0.5\nshow\nclick continueButton\nclick confirmButton\nshow\n"
			+ "type nameInput Rex\nclick confirmButton\nwait 6\nshow\n", dir));
		Assert.Contains("StoryPanel", shows[0]);
		Assert.DoesNotContain("ProgrammingPanel", shows[0]);
		// shows[1] is taken after a confirm made before any name is typed, so the naming panel
		// must still be up.
		Assert.Contains("NamePuppyPanel", shows[1]);
		Assert.DoesNotContain("NamePuppyPanel", shows[2]);
		Assert.DoesNotContain("StoryPanel", shows[2]);
		Assert.Contains("ProgrammingPanel", shows[2]);
		Assert.Contains("\"Let's train Rex!", shows[2]);
		// The script has no save step, yet the confirmed name is already in save.json.
		Assert.Contains("\"puppyName\":\"Rex\"", File.ReadAllText(Path.Combine(dir, "save.json")));
	}

	[Fact]
	public void LastPageEndsTheGameWithThePlayersName()
	{
		// Chapters 1 to 5 fully done and chapter 6 with pages 1 and 2 done leaves page 3, the
		// game's last page, as the one to play.
		string dir = SavedDir("\"puppyName\":\"Rex\",", Pages(6), Pages(6), Pages(6), Pages(6), Pages(6), Pages(3, 2));
		// Seven commands fill slots 0 to 6; the second Move is dragged by its full path under the
		// command bar.
		string solve = "drag commandMove slot0\ndrag commandJumpUp slot1\ndrag commandCrawl slot2\n"
			+ "drag commandBarTransform/Command(Clone)/commandMove slot3\ndrag commandHoverUp slot4\ndrag commandHoverDown slot5\n"
			+ "drag commandBark slot6\nclick puppyActionButton\nwait 20\n";
		string output = Harness.Play(ToChapters + "click chapter6\nclick page3\nwait 12\n" + solve
			+ "click ProgrammingRecapPanel/doneButton\nwait 3\nclick skipButton\nwait 3\nclick skipButton\nwait 2\nshow\n"
			+ "click NamePlayerPanel/confirmButton\nshow\ntype NamePlayerPanel/nameInput Sam\nclick NamePlayerPanel/confirmButton\nwait 0.5\nshow\n"
			+ "click snapshotButton\nwait 1\nshow\nclick PhotoPanel/closeButton\nclick nextButton\nwait 1.5\nshow\n"
			+ "click CharmsPanel/backButton\nclick TitlePanel/charmsButton\nclick CharmsPanel/backButton\n", dir);
		string[] shows = Harness.Shows(output);
		// shows[1] follows a confirm with the name field empty, which must leave the player naming
		// panel up.
		Assert.Contains("NamePlayerPanel", shows[0]);
		Assert.Contains("NamePlayerPanel", shows[1]);
		Assert.Contains("nameText \"Sam\"", shows[2]);
		Assert.Contains("Sfx: sfx_cheer_1", output);
		Assert.Contains("PhotoPanel", shows[3]);
		// The snapshot lands as screenshot_1.png in the data dir's CameraRoll folder.
		Assert.True(File.Exists(Path.Combine(dir, "CameraRoll", "screenshot_1.png")));
		Assert.Contains("TitlePanel", shows[4]);
		Assert.Contains("CharmsPanel", shows[4]);
		// Reopening charms from the title at the end of the script must not raise the rating
		// prompt again; Assert.Single needs exactly one match in the whole output.
		Assert.Single(Regex.Matches(output, "RateOurApp: Show"));
	}
}

/// <summary>
/// Issue 4 rules, in the booted game.
/// </summary>
[Collection("Game")]
public class ChapterRuleTests
{
	/// <summary>
	/// Marks every page of a 0-based chapter index completed or not, straight in ChapterManager;
	/// tests call it again with false to undo, since the Game collection shares one booted game.
	/// </summary>
	private static void SetChapterCompleted(int chapter, bool completed)
	{
		Chapter pages = ChapterManager.Instance.GetChapterAtIndex(chapter);
		for (int i = 0; i < pages.NumPages; i++)
		{
			pages.GetPageAtIndex(i).Completed = completed;
		}
	}

	/// <summary>
	/// GameObject.Find returns only active objects, so a hidden button counts as not playable, as
	/// does one shown but not interactable.
	/// </summary>
	private static bool Playable(string page)
	{
		GameObject button = GameObject.Find(page);
		return button != null && button.GetComponent<Button>().interactable;
	}

	[Fact]
	public void PagesAndChaptersUnlockInOrder()
	{
		// Every page of chapter 1 but the last still keeps chapter 2 locked.
		SetChapterCompleted(0, true);
		// Page index 5 is chapter 1's sixth and last page.
		ChapterManager.Instance.GetChapterAtIndex(0).GetPageAtIndex(5).Completed = false;
		PanelManager.Instance.AddPanel("ChapterSelectPanel");
		Assert.False(Playable("chapter2"));
		ChapterManager.Instance.GetChapterAtIndex(0).GetPageAtIndex(5).Completed = true;
		// The panel is removed and added again so the chapter buttons are built anew from the
		// changed completion.
		PanelManager.Instance.RemovePanel("ChapterSelectPanel");
		PanelManager.Instance.AddPanel("ChapterSelectPanel");
		Assert.True(Playable("chapter2"));
		Assert.False(Playable("chapter3"));

		Player.Execute("click chapter2");
		// Clicking chapter 2 selects index 1 and opens its page select, where only page1 is open.
		Assert.Equal(1, ChapterManager.Instance.SelectedChapterIndex);
		Assert.True(Playable("page1"));
		Assert.False(Playable("page2"));
		ChapterManager.Instance.GetChapterAtIndex(1).GetPageAtIndex(0).Completed = true;
		// Going back and into chapter 2 again rebuilds the page buttons after page index 0 was
		// marked done.
		Player.Execute("click PageSelectPanel/backButton");
		Player.Execute("click chapter2");
		Assert.True(Playable("page2"));
		Assert.False(Playable("page3"));

		// The last chapter has three pages.
		SetChapterCompleted(1, true);
		// Chapter index 5 is the last chapter; switching PageSelectPanel to itself rebuilds its
		// page buttons for that chapter.
		ChapterManager.Instance.SelectedChapterIndex = 5;
		PanelManager.Instance.SwitchPanel("PageSelectPanel", "PageSelectPanel");
		Assert.NotNull(GameObject.Find("page3"));
		Assert.Null(GameObject.Find("page4"));

		// Undoes the panel, completion and selection set above so later tests in the collection
		// start from a fresh chapter state.
		PanelManager.Instance.RemovePanel("PageSelectPanel");
		SetChapterCompleted(0, false);
		SetChapterCompleted(1, false);
		ChapterManager.Instance.SelectedChapterIndex = 0;
	}

	[Fact]
	public void APageChosenAfterPuppyTrainingIsNoTrainingLevel()
	{
		// A tutorial level is set as if training were under way; picking page1 must clear it to -1
		// and select page index 0.
		ProgrammingPanel.TutorialLevel = 2;
		ChapterManager.Instance.SelectedChapterIndex = 0;
		PanelManager.Instance.AddPanel("PageSelectPanel");
		Player.Execute("click page1");
		Assert.Equal(-1, ProgrammingPanel.TutorialLevel);
		Assert.Equal(0, ChapterManager.Instance.SelectedPageIndex);
		// After 1.5 seconds the dress-up panel of chapter 1's first page is up; removing it leaves
		// the game as found.
		Player.Wait(1.5f);
		Assert.True(PanelManager.Instance.GetPanel("DressUpPanel").activeSelf);
		PanelManager.Instance.RemovePanel("DressUpPanel");
	}

	[Fact]
	public void ExpansionDownloadHoldsTheLoadUntilTheMainFileIsThere()
	{
		bool loaded = false;
		// The callback stands in for building the Main scene, so loaded records the moment the
		// preload moves on.
		Application.RegisterScene("Main", () => loaded = true);
		try
		{
			// With the Android test flag on and no main expansion file, the preload must show the
			// download panel and hold the load.
			GooglePlayDownloader.TestRunningOnAndroid = true;
			MainScene.BuildPreload();
			Player.Wait(2f);
			Assert.NotNull(Object.FindObjectOfType<ObbDownloadPanel>());
			Assert.False(loaded);

			// Once the main file is reported present, the panel goes and Main loads within a
			// second.
			GooglePlayDownloader.TestMainFilePresent = true;
			Player.Wait(1f);
			Assert.Null(Object.FindObjectOfType<ObbDownloadPanel>());
			Assert.True(loaded);

			loaded = false;
			// Off Android the preload reaches Main within 0.2 seconds.
			GooglePlayDownloader.TestRunningOnAndroid = false;
			MainScene.BuildPreload();
			Player.Wait(0.2f);
			Assert.True(loaded);
		}
		finally
		{
			GooglePlayDownloader.TestRunningOnAndroid = false;
			GooglePlayDownloader.TestMainFilePresent = false;
			// Registers the real Main builder again so later tests that load Main get the game
			// scene.
			Application.RegisterScene("Main", MainScene.BuildMain);
			// The boot scene of this game stays; the two built here go.
			foreach (GameObject root in Engine.SceneRoots.Where(r => r.name == "PreloadCanvas").Skip(1))
			{
				Object.Destroy(root);
			}
			// Unity destroys objects at the end of the frame, so a short wait lets the extra
			// canvases go before the next test.
			Player.Wait(0.1f);
		}
	}
}
