/*
 * Plays clue book scenarios from the title through Harness scripts on saves holding only chapter 1
 * and the puppy name, asserting on printed panel trees, output lines and the save file.
 * PlayHiddenObjectPage builds the long script that finishes a hidden-object page, clicking the
 * page's clues before the generic hog- objects. The rule class drives CluebookManager,
 * ChapterManager, CluebookRecapPanel and CutscenePanel directly in the shared booted game. Its
 * tests that change selection or completion undo it before returning, since later tests assume
 * nothing is completed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Issue 6 jobs, run with the start: the clue book, the clue-book recap, cutscenes, renaming the puppy.
/// </summary>
public class CluebookJobTests
{
	/// <summary>
	/// Like ChapterJobTests.ToChapters, but clicks playButton by name alone and waits 2 seconds
	/// after it.
	/// </summary>
	private const string ToChapterSelect = "wait 3\nclick playButton\nwait 2\n";

	/// <summary>
	/// A data dir whose save has these pages of chapter 1 completed (the puppy is Rex).
	/// </summary>
	private static string SaveWithChapterOnePages(string pagesCompleted)
	{
		string dir = Harness.NewDataDir();
		// pagesCompleted is pasted raw, so it must be a comma list of true and false;
		// "true,false,false,false,false,false" makes page 2 the next page to play.
		File.WriteAllText(Path.Combine(dir, "save.json"), "{\"puppyName\":\"Rex\",\"chapters\":[{\"pagesCompleted\":[" + pagesCompleted + "]}]}");
		return dir;
	}

	/// <summary>
	/// Opens a hidden-object page of chapter 1 and clicks every object a level may place, then Done.
	/// </summary>
	private static string PlayHiddenObjectPage(string pageButton, params string[] clues)
	{
		string script = ToChapterSelect + "click chapter1\nwait 2\nclick " + pageButton + "\nwait 5\n";
		string[] fillers = { "apple", "book", "clock", "key", "lamp", "hat", "shoe", "cup", "umbrella", "glasses", "scarf", "bell" };
		// The page's clues are clicked first, then hog- plus each filler name; two clues give 14
		// clicks and 42 seconds of waits between them.
		foreach (string id in clues.Concat(fillers.Select(f => "hog-" + f)))
		{
			script += "click HiddenObject(Clone)/" + id + "\nwait 3\n";
		}
		return script + "wait 5\nclick doneButton\nwait 1\n";
	}

	[Fact]
	public void CluebookFromChapterSelectShowsSuspectsAndFoundClues()
	{
		string output = Harness.Play(ToChapterSelect + "click cluebookButton\nwait 1\nshow\nclick cluesTabButton\nwait 0.5\n"
			+ "click level-1-gym-clues-haygrainpile-full\nwait 1\nshow\n"
			+ "click cluesTab/nextButton\nclick cluesTab/nextButton\nclick cluesTab/nextButton\nshow\nclick closeButton\nwait 1\nshow\n",
			SaveWithChapterOnePages("true,true,true,false,false,false"));
		string[] shows = Harness.Shows(output);

		// With pages 1 to 3 done the first suspect is already revealed, so the book opens with the
		// suspects tab.
		Assert.Contains("suspectsTabButton [Button]", shows[0]);
		Assert.Contains("suspectNameText \"Suspect 1: Tommy Tucker\"", shows[0]);
		Assert.Contains("level-1-gym-clues-haygrainpile-full [Button]", shows[1]);
		Assert.Contains("dialogueText \"Hay on the gym floor? Someone came in from the barn!\"", shows[1]);
		Assert.Contains("name \"", shows[1]);
		// Chapter 1 page 5 is not done: its clues are drawn but not clickable and not named.
		Assert.Contains("level-1-p4-clue-a-full\n", shows[2]);
		Assert.DoesNotContain("name \"", shows[2]);
		Assert.DoesNotContain("CluebookPanel", shows[3]);
	}

	[Fact]
	public void RecapPlacesCluesThenShowsTheNewSuspect()
	{
		// Pages 1 and 2 are done, so page3 plays and then opens the recap for its two clues.
		string output = Harness.Play(PlayHiddenObjectPage("page3", "level-1-p2-clue-a", "level-1-p2-clue-b")
			+ "show\nclick advanceButton\nwait 1\nclick advanceButton\nwait 2\n"
			+ "drag level-1-p2-clue-a-thumb cluebookLayout/page1/level-1-p2-clue-b\nwait 0.5\nshow\n"
			+ "drag level-1-p2-clue-a-thumb cluebookLayout/page1/level-1-p2-clue-a\nwait 0.5\nshow\nwait 8\n"
			+ "drag level-1-p2-clue-b-thumb cluebookLayout/page1/level-1-p2-clue-b\nwait 10\nshow\nclick continueButton\nwait 2\nshow\n",
			SaveWithChapterOnePages("true,true,false,false,false,false"));
		string[] shows = Harness.Shows(output);

		// Chapter 1 page 3 opens the recap with its clue-book intro.
		Assert.Contains("text \"When a page is full of clues, we may find a new suspect.\"", shows[0]);
		// The first drag aims clue a's thumbnail at clue b's slot and clue a stays listed under
		// clueButtonParent; on its own slot it leaves that list and its line plays.
		Assert.Contains("clueButtonParent\n      level-1-p2-clue-a\n", shows[1]);
		Assert.Contains("dialogueText \"This could tell us who was here last night.\"", shows[2]);
		Assert.DoesNotContain("clueButtonParent\n      level-1-p2-clue-a\n", shows[2]);
		// The new suspect appears only after both clues are placed and the 10 second wait.
		Assert.Contains("newSuspectText \"New suspect!\"", shows[3]);
		Assert.Contains("suspectNameText \"Suspect 1: Tommy Tucker\"", shows[3]);
		Assert.Contains("PageSelectPanel", shows[4]);
		// The substring Cluebook covers both CluebookPanel and CluebookRecapPanel.
		Assert.DoesNotContain("Cluebook", shows[4]);
	}

	[Fact]
	public void CluebookIntroCutsceneWaitsForDialogueAndItsButton()
	{
		// Only page 1 is done, so page2 plays and its recap starts with the clue book intro
		// cutscene.
		string output = Harness.Play(PlayHiddenObjectPage("page2", "level-1-gym-clues-haygrainpile", "level-1-p1-clue-b")
			+ "show\nclick advanceButton\nwait 1\nshow\nclick advanceButton\nwait 3\nshow\nclick cluebookProp\nwait 2\nshow\n",
			SaveWithChapterOnePages("true,false,false,false,false,false"));
		string[] shows = Harness.Shows(output);

		Assert.Contains("Front\n          Nancy", shows[0]);
		Assert.Contains("nancyTop01-01StoryIcon", shows[0]);
		Assert.Contains("text \"Every clue you find goes into our clue book.\"", shows[0]);
		Assert.Contains("text \"Drag each clue to its place on the page. Tap the book to open it!\"", shows[1]);
		// The click-button action holds the cutscene until the clue book is tapped.
		Assert.Contains("CutscenePanel", shows[2]);
		Assert.DoesNotContain("advanceButton", shows[2]);
		// Tapping cluebookProp releases the cutscene, which closes and hands over to the recap
		// panel.
		Assert.DoesNotContain("CutscenePanel", shows[3]);
		Assert.Contains("CluebookRecapPanel", shows[3]);
	}

	[Fact]
	public void LastPageOutroPlaysOverTheInstrumentalAwardsTeamPlayerAndSkips()
	{
		string dir = Harness.NewDataDir();
		// Seven command clicks in order, each by its path under the command bar, where the chapter
		// test drags them into slots.
		string solve = string.Concat(new[] { "Move", "JumpUp", "Crawl", "Move", "HoverUp", "HoverDown", "Bark" }.Select(c => "click commandBarTransform/Command(Clone)/command" + c + "\n"));
		// PlayPage is given chapter index 5 and page index 2, the game's last page.
		string output = Harness.PlayPage(5, 2, "wait 2\n" + solve + "click Puppy(Clone)\nwait 16\nclick doneButton\nwait 1.5\nshow\nwait 1\nshow\nclick CutscenePanel/skipButton\nwait 3\nshow\n", dir, 6.5f);
		string[] shows = Harness.Shows(output);

		// The music line must be the output line right after the echoed done click.
		Assert.Contains("> click doneButton\nMusic: title_instrumental", output);
		Assert.Contains("alexaStoryStoryIcon", shows[0]);
		Assert.Contains("text \"" + Harness.Line("CUTSCENE_OUTRO_1") + "\"", shows[0]);
		// The skip button is held back at first: absent at 1.5 seconds, shown one second later.
		Assert.DoesNotContain("skipButton", shows[0]);
		Assert.Contains("skipButton [Button]", shows[1]);
		// Skipping the outro goes on to the game's closing story.
		Assert.Contains("text \"" + Harness.Line("CUTSCENE_GAME_COMPLETE_1") + "\"", shows[2]);
		// The save's charms table holds TEAM_PLAYER after the last page.
		Assert.Equal(1.0, ((Hashtable)Harness.SaveFile(dir)["charms"])["TEAM_PLAYER"]);
	}

	[Fact]
	public void RenamingThePuppyShowsTheNewNameInTheCluebook()
	{
		string dataDir = SaveWithChapterOnePages("true,false,false,false,false,false");
		string output = Harness.Play(ToChapterSelect + "click cluebookButton\nwait 1\nclick programmingTabButton\nwait 0.5\n"
			+ "click renameButton\nwait 0.5\ntype nameInput Biscuit\nclick confirmButton\nwait 1\nshow\n"
			+ "click closeButton\nwait 1\nclick cluebookButton\nwait 1\nshow\n", dataDir);
		string[] shows = Harness.Shows(output);

		// No suspect is revealed yet, so the suspects tab stays hidden.
		Assert.DoesNotContain("suspectsTabButton", shows[0]);
		// The new name shows right after confirming and again after closing and reopening the
		// book.
		Assert.Contains("puppyNameText \"Biscuit\"", shows[0]);
		Assert.Contains("puppyNameText \"Biscuit\"", shows[1]);
		// The rename is written to save.json during the run.
		Assert.Contains("Biscuit", File.ReadAllText(Path.Combine(dataDir, "save.json")));
	}
}

/// <summary>
/// Issue 6 rules, in the booted game.
/// </summary>
[Collection("Game")]
public class CluebookRuleTests
{
	private static void Select(int chapter, int page)
	{
		ChapterManager.Instance.SelectedChapterIndex = chapter;
		ChapterManager.Instance.SelectedPageIndex = page;
	}

	/// <summary>
	/// Each int[] is a {chapter index, page index} pair; new[] { 1, 4 } is chapter 2's fifth page.
	/// </summary>
	private static void SetCompleted(bool completed, params int[][] pages)
	{
		foreach (int[] page in pages)
		{
			ChapterManager.Instance.GetChapterAtIndex(page[0]).GetPageAtIndex(page[1]).Completed = completed;
		}
	}

	[Fact]
	public void CluesAreLookedUpOnTheCurrentPageOrAcrossChapters()
	{
		CluebookManager clues = CluebookManager.Instance;
		Select(0, 2);
		// GetCurrentClues reads the selected page: chapter index 0, page index 2 has these two
		// clues in this order.
		Assert.Equal(new[] { "level-1-p2-clue-a", "level-1-p2-clue-b" }, clues.GetCurrentClues().Select(c => c.Id));
		Assert.Equal("George", clues.GetClueForId("level-1-p2-clue-a").Character);
		// From this selection GetClueForId does not reach a chapter 6 id, while
		// GetClueForIdFromAllChapters finds it; hog- objects are clues in no chapter.
		Assert.Null(clues.GetClueForId("level-6-p1-clue-a"));
		Assert.Equal("CLUE_LINE_C5_P1_A", clues.GetClueForIdFromAllChapters("level-6-p1-clue-a").StringId);
		Assert.Null(clues.GetClueForIdFromAllChapters("hog-apple"));

		// A dress-up page and the clue-book-mode page have no clues.
		Select(0, 0);
		Assert.Null(clues.GetCurrentClues());
		Select(4, 4);
		Assert.Null(clues.GetCurrentClues());
		// Every chapter index has clues, but chapter index 5 has them on page index 1 only.
		Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, clues.GetChapterIndexes());
		Assert.Equal(new[] { 1 }, clues.GetPageIndexes(5));
		Select(0, 0);
	}

	[Fact]
	public void CluesAreFoundAndSuspectsRevealedWithTheirPages()
	{
		CluebookManager clues = CluebookManager.Instance;
		// Both lists start empty because the other tests put completion back.
		Assert.Empty(clues.GetFoundClues());
		Assert.Empty(clues.GetRevealedSuspects());

		SetCompleted(true, new[] { 0, 1 });
		// Completing chapter 1's second page finds its two clues but reveals no suspect.
		Assert.Equal(new[] { "level-1-gym-clues-haygrainpile", "level-1-p1-clue-b" }, clues.GetFoundClues().Select(c => c.Id));
		Assert.Empty(clues.GetRevealedSuspects());

		SetCompleted(true, new[] { 0, 2 }, new[] { 1, 4 });
		Select(1, 4);
		List<CluebookSuspect> revealed = clues.GetRevealedSuspects();
		// Pages (0, 2) and (1, 4) each reveal one suspect; with (1, 4) selected, its suspect is
		// the same object as the second one revealed.
		Assert.Equal(new[] { "Tommy Tucker", "Sydney Sharp" }, revealed.Select(s => s.Name));
		Assert.Same(revealed[1], ChapterManager.Instance.GetSuspectRevealedAtCurrentChapterAndPage());
		// 6 found = 2 from (0, 1) + 2 from (0, 2), as the lookup test lists, + 2 from (1, 4).
		Assert.Equal(6, clues.GetFoundClues().Count);

		SetCompleted(false, new[] { 0, 1 }, new[] { 0, 2 }, new[] { 1, 4 });
		Select(0, 0);
	}

	[Fact]
	public void RecapAwardsTrackerAndSuperDetectiveByShareOfCluesFound()
	{
		// Collects every {chapter, page} pair that has clues, chapter by chapter.
		List<int[]> pages = new List<int[]>();
		foreach (int chapter in CluebookManager.Instance.GetChapterIndexes())
		{
			pages.AddRange(CluebookManager.Instance.GetPageIndexes(chapter).Select(page => new[] { chapter, page }));
		}
		Select(1, 1);
		Dictionary<string, float> charms = CharmManager.Instance.Charms;

		// Integer division: with an odd count the first half is the smaller, e.g. 11 pairs give 5.
		SetCompleted(true, pages.Take(pages.Count / 2).ToArray());
		CluebookRecapPanel.Display(null);
		// The recap is shown with null and skipped at once; half the clue pages earns TRACKER.
		Player.Execute("click CluebookRecapPanel/skipButton");
		Player.Wait(0.5f);
		Assert.Equal(1f, charms["TRACKER"]);
		// SUPER_DETECTIVE may be absent or zero here; either passes.
		Assert.False(charms.ContainsKey("SUPER_DETECTIVE") && charms["SUPER_DETECTIVE"] > 0f);

		SetCompleted(true, pages.ToArray());
		CluebookRecapPanel.Display(null);
		Player.Execute("click CluebookRecapPanel/skipButton");
		Player.Wait(0.5f);
		// With every clue page done the skip awards SUPER_DETECTIVE and closes the recap panel.
		Assert.Equal(1f, charms["SUPER_DETECTIVE"]);
		Assert.False(PanelManager.Instance.GetPanel("CluebookRecapPanel").activeSelf);

		SetCompleted(false, pages.ToArray());
		Select(0, 0);
	}

	[Fact]
	public void PuppyPortraitFreesItsRenderTextureWithIt()
	{
		// The new component gives the object a RawImage child with a texture, whose reference is
		// kept before the object is destroyed.
		SpineToImage portrait = new GameObject("portrait").AddComponent<SpineToImage>();
		Texture texture = portrait.GetComponentInChildren<UnityEngine.UI.RawImage>().texture;
		UnityEngine.Object.Destroy(portrait.gameObject);
		Player.Wait(0.1f);
		// Unity's == reports a destroyed object as null while the C# reference remains, so this
		// sees the texture destroyed with its owner where Assert.Null would not.
		Assert.True(texture == null);
	}

	[Fact]
	public void CutsceneRunsActionsInOrderAndSkipEndsItOnce()
	{
		int finalStarted = 0;
		int completed = 0;
		Action onFinal = () => finalStarted++;
		// The event is static, so the handler is removed in finally; left attached it would keep
		// counting in later tests.
		Cutscene.OnFinalActionStarted += onFinal;
		Transform panel = PanelManager.Instance.GetPanel("CutscenePanel").transform;
		try
		{
			// Played to its end: each action waits for the one before it.
			CutscenePanel.Display("xml/cutscenes/cluebook_intro_2", () => completed++, true, false, 0f, false);
			Player.Wait(1f);
			Transform bess = panel.FindRecursive("Bess");
			// After one second Bess stands at x 440, checked to one decimal place, and her first
			// child's x scale of -1 flips her.
			Assert.Equal(440f, bess.localPosition.x, 1);
			Assert.Equal(-1f, bess.GetChild(0).localScale.x);
			Player.Execute("click advanceButton");
			Player.Wait(1f);
			Assert.Equal("Let's see who it could be!", panel.FindRecursive("text").GetComponent<UnityEngine.UI.Text>().text);
			Assert.Equal(0, finalStarted);
			// This advance, past the last line, starts the final action within 0.2 seconds; the
			// completion callback fires only 2 seconds later, by which time the panel is closed.
			Player.Execute("click advanceButton");
			Player.Wait(0.2f);
			Assert.Equal(1, finalStarted);
			Assert.Equal(0, completed);
			Player.Wait(2f);
			Assert.Equal(1, completed);
			Assert.False(panel.gameObject.activeSelf);

			// Skipped: the transition ends it, once, without the final action.
			CutscenePanel.Display("xml/cutscenes/chapter6/page3outro", () => completed++, true, true, 2f, true);
			Player.Wait(2.5f);
			Assert.Equal(1280f, panel.FindRecursive("Nancy").localPosition.x);
			Player.Execute("click CutscenePanel/skipButton");
			// An advance after skip must start neither the final action nor a second completion.
			Player.Execute("click advanceButton");
			Player.Wait(3f);
			// completed rises only from 1 to 2 and finalStarted stays at the 1 from the first run.
			Assert.Equal(2, completed);
			Assert.Equal(1, finalStarted);
			// The skipped cutscene's Scene object is gone from the panel.
			Assert.Null(panel.FindRecursive("Scene"));
			Assert.False(panel.gameObject.activeSelf);
		}
		finally
		{
			Cutscene.OnFinalActionStarted -= onFinal;
		}
	}
}
