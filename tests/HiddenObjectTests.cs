/*
 * Tests the hidden-object pages in two ways. HiddenObjectJobTests runs the built play program
 * through Harness.PlayPage scripts, then checks the printed output, the "show" listings split by
 * Harness.Shows, and the save.json left in a fresh data directory. HiddenObjectRuleTests works on
 * the single game GameFixture boots in-process. Each test opens a page by setting ChapterManager's
 * selected indices and adding the panel, inspects fields or calls methods (private ones by
 * reflection), and closes the panel again, since every test in the "Game" collection shares that
 * one game. Both classes take the object ids from hidden_objects.xml through HiddenObjectIds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Issue 5 jobs through the start: a hidden-object page, its hint, the first-page tutorial, the
/// silhouette and clue-book modes, options and exit, and the editor level reader.
/// </summary>
public class HiddenObjectJobTests
{
	/// <summary>
	/// Ids clicked in the tutorial test while only the first object may be found; none of them may
	/// trigger the found sound.
	/// </summary>
	private static readonly string[] s_fillers = { "hog-apple", "hog-book", "hog-clock", "hog-key", "hog-lamp", "hog-hat",
		"hog-shoe", "hog-cup", "hog-umbrella", "hog-glasses", "hog-scarf", "hog-bell" };

	[Fact]
	public void FindingEveryObjectShowsCluesRecapAndCompletesThePage()
	{
		// A fresh data directory, so the save read afterwards holds only this run's progress.
		string dir = Harness.NewDataDir();
		// Four "show" commands give shows[0..3]: the page before any click, then 0.6 s after clue
		// A is found, then the recap after every object is clicked and 4 s have passed, then the
		// screen after done.
		string output = Harness.PlayPage(0, 2, "show\nclick level-1-p2-clue-a\nwait 0.6\nshow\n" + FindAll() + "wait 4\nshow\nclick doneButton\nwait 1\nshow\n", dir);
		string[] shows = Harness.Shows(output);
		// Placed matches whole listing lines only, so eight lines naming an object id means eight
		// objects were placed, and Distinct proves no id repeats.
		Assert.Equal(8, Placed(shows[0]).Count);
		Assert.Equal(8, Placed(shows[0]).Distinct().Count());
		Assert.Contains("Sfx: ui_hidden_object_found_", output);
		Assert.Contains("foundGameObject", shows[1]);
		Assert.Contains("level-1-p2-clue-a(Clone)", shows[1]);
		Assert.Contains("FoundObjectBurst(Clone)", shows[1]);
		Assert.Contains("\"George\"", shows[1]);
		Assert.Contains("\"" + Harness.Line("CLUE_LINE_C0_P2_A") + "\"", shows[1]);
		Assert.Contains("HiddenObjectRecapPanel", shows[2]);
		Assert.Contains("star3", shows[2]);
		Assert.Contains("Sfx: sfx_fanfare_stinger_2", output);
		Assert.Contains("CluebookRecapPanel", shows[3]);
		Hashtable save = Harness.SaveFile(dir);
		// PlayPage(0, 2) writes pagesCompleted [true,true,false,false,false,false] for chapter 0,
		// so a true at index 2 can only come from this completion.
		Assert.Equal(true, ((ArrayList)((Hashtable)((ArrayList)save["chapters"])[0])["pagesCompleted"])[2]);
		// The charm value is compared as 1.0 because the parsed save holds numbers as doubles.
		Assert.Equal(1.0, ((Hashtable)save["charms"])["CASE_STARTER"]);

		// The clue-book page has no clues of its own, so done goes straight back to page select.
		string pages = string.Concat(HiddenObjectIds().Where(id => id.StartsWith("level-1-"))
			.Select((id, i) => "click " + id + "-full\n" + (i % 2 == 1 ? "click nextButton\n" : "")));
		// For chapter 5 page 5 the script clicks each level-1 id with "-full" appended and adds a
		// nextButton click after every odd index. For ids a, b, c, d that gives a-full, b-full,
		// next, c-full, d-full, next, which finds two objects per clue-book page.
		Assert.Contains("PageSelectPanel", Harness.Shows(Harness.PlayPage(4, 4, pages + "wait 4\nclick doneButton\nwait 1\nshow\n"))[0]);
	}

	[Fact]
	public void HintPulsesOneObjectComesBackAfterTenSecondsAndCostsEagleEyes()
	{
		string dir = Harness.NewDataDir();
		// Shows come right after the hint click and then after 10.5 s, just past the ten-second
		// return the button needs.
		string output = Harness.PlayPage(0, 3, "click hintButton\nshow\nwait 10.5\nshow\n" + FindAll() + "wait 4\n", dir);
		string[] shows = Harness.Shows(output);
		Assert.Contains("Hint: ", output);
		Assert.Contains("Sfx: ui_hint_button", output);
		Assert.Contains("hintButton [Button off]", shows[0]);
		Assert.Contains("hintButton [Button]", shows[1]);
		// Using the hint leaves EAGLE_EYES unearned; Charm reports 0.0 when the key is absent.
		Assert.Equal(0.0, Charm(dir, "EAGLE_EYES"));

		// A second run that never uses the hint earns the charm, so the difference comes from the
		// hint alone.
		string clean = Harness.NewDataDir();
		Harness.PlayPage(0, 3, FindAll() + "wait 4\n", clean);
		Assert.Equal(1.0, Charm(clean, "EAGLE_EYES"));
	}

	[Fact]
	public void FirstPageTutorialLetsOnlyTheFirstObjectBeFoundFirst()
	{
		// Ready comes about 0.5 s after the page click; the first object unlocks 3.5 s later.
		string fillers = string.Concat(s_fillers.Select(id => "click " + id + "\n"));
		// The intro wait is 1 s instead of PlayPage's default 3 s, so the first show and the
		// filler clicks land while only the first object is allowed. The 3 s wait then carries
		// past the unlock before the first object is clicked.
		string output = Harness.PlayPage(0, 1, "show\n" + fillers + "wait 3\nshow\nclick level-1-gym-clues-haygrainpile\n" + FindAll() + "wait 1\nshow\n", null, 1f);
		string[] shows = Harness.Shows(output);
		Assert.Contains("CharacterPopup", shows[0]);
		Assert.Contains("\"" + Harness.Line("HOGTUT01") + "\"", shows[0]);
		Assert.Contains("TutorialFinger", shows[0]);
		Assert.Contains("hintButton [Button off]", shows[0]);
		// The text before the first explicit click of the first object must hold no found sound,
		// so none of the filler clicks counted.
		Assert.DoesNotContain("Sfx: ui_hidden_object_found_", output.Substring(0, output.IndexOf("> click level-1-gym")));
		// After the wait the finger is still shown, because the first object has not been found
		// yet.
		Assert.Contains("TutorialFinger", shows[1]);
		Assert.DoesNotContain("TutorialFinger", shows[2]);
		Assert.Contains("HiddenObjectRecapPanel", shows[2]);
	}

	[Fact]
	public void ClueBookModeLaysObjectsOnPagesAndPagingShowsEach()
	{
		// Two shows bracket one nextButton click. Each clue-book page shows a different "-full"
		// object with its display name, and no hint button.
		string[] shows = Harness.Shows(Harness.PlayPage(4, 4, "show\nclick nextButton\nshow\n"));
		Assert.Contains("level-1-gym-clues-haygrainpile-full", shows[0]);
		Assert.DoesNotContain("level-1-p2-clue-a-full", shows[0]);
		Assert.Contains("\"Hay grain pile\"", shows[0]);
		Assert.DoesNotContain("hintButton", shows[0]);
		Assert.Contains("level-1-p2-clue-a-full", shows[1]);
		Assert.DoesNotContain("level-1-gym-clues-haygrainpile-full", shows[1]);
		Assert.Contains("\"Clue A of chapter 1 page 2\"", shows[1]);
	}

	[Fact]
	public void CluebookFromThePageLeavesOutPuppyTraining()
	{
		// The clue book opened from a page lists the clues tab without the programming tab.
		string show = Harness.Shows(Harness.PlayPage(0, 2, "click clueBookButton\nwait 1\nshow\n"))[0];
		Assert.Contains("cluesTabButton", show);
		Assert.DoesNotContain("programmingTabButton", show);
	}

	[Fact]
	public void OptionsPauseThePageAndExitReturnsToPageSelect()
	{
		// The panel-qualified path picks the hidden-object panel's options button. The 2 s wait
		// lets the exit transition finish before the second show.
		string[] shows = Harness.Shows(Harness.PlayPage(0, 2, "click HiddenObjectPanel/optionsButton\nshow\nclick exitButton\nwait 2\nshow\n"));
		Assert.Contains("GameOptionsPanel", shows[0]);
		Assert.Contains("PageSelectPanel", shows[1]);
		Assert.DoesNotContain("HiddenObjectPanel", shows[1]);
	}

	/// <summary>
	/// Clicks every object a level may place (the clue ids of the page and the shared ones).
	/// </summary>
	private static string FindAll()
	{
		// Every id in the file is clicked with a 0.1 s gap, so the script works whatever the slot
		// choice placed.
		return string.Concat(HiddenObjectIds().Select(id => "click " + id + "\nwait 0.1\n"));
	}

	internal static List<string> HiddenObjectIds()
	{
		string xml = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets/Resources/xml/hidden_objects.xml"));
		// Collects every id="..." value in document order, repeats included; the clue-book script
		// depends on this order to pair ids per page.
		return Regex.Matches(xml, "id=\"([^\"]+)\"").Select(m => m.Groups[1].Value).ToList();
	}

	private static List<string> Placed(string show)
	{
		// Multiline anchors each id to a line of only indentation and the id, so lines such as
		// "id(Clone)" or "id-full" do not count.
		return HiddenObjectIds().Where(id => Regex.IsMatch(show, "^ *" + id + "$", RegexOptions.Multiline)).ToList();
	}

	private static double Charm(string dir, string id)
	{
		Hashtable charms = (Hashtable)Harness.SaveFile(dir)["charms"];
		// A missing charm counts as 0.0. The cast expects the parsed number to be a boxed double.
		return charms.ContainsKey(id) ? (double)charms[id] : 0.0;
	}
}

/// <summary>
/// Issue 5 rules in the booted game: slot choice, background clamping, silhouettes, misses, pause
/// and the editor level reader.
/// </summary>
[Collection("Game")]
public class HiddenObjectRuleTests
{
	[Fact]
	public void SlotChoicePlacesEightDifferentObjectsAndKeepsEveryClueSlot()
	{
		// Repeated ten times because each opening may choose objects differently, and every choice
		// must keep both clue slots.
		for (int i = 0; i < 10; i++)
		{
			List<string> ids = Open(0, 2).HiddenObjects.Select(o => o.ID).ToList();
			Assert.Equal(8, ids.Distinct().Count());
			Assert.Contains("level-1-p2-clue-a", ids);
			Assert.Contains("level-1-p2-clue-b", ids);
			// Closing before the next open keeps each pass starting from a fresh panel.
			Close();
		}
	}

	[Fact]
	public void BacktrackingFindsAFullSetWhereAGreedyChoiceFails()
	{
		// Seven slots may take "x" or their own item, the last only "x": any order that gives "x"
		// away first must back out of it.
		Type slotType = typeof(HiddenObjectPanel).GetNestedType("Slot", BindingFlags.NonPublic);
		// Reached by reflection because the method is private. It takes the slots, a PrimeSearch
		// visiting order and the list of chosen items.
		MethodInfo choose = typeof(HiddenObjectPanel).GetMethod("ChooseItemForSlotRecursive", BindingFlags.Instance | BindingFlags.NonPublic);
		// Twenty runs with new slots and a new order each time.
		for (int run = 0; run < 20; run++)
		{
			IList slots = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(slotType));
			for (int i = 0; i < 8; i++)
			{
				object slot = Activator.CreateInstance(slotType);
				((List<string>)slotType.GetField("AllowedItems").GetValue(slot)).AddRange(i < 7 ? new[] { "x", "item" + i } : new[] { "x" });
				slots.Add(slot);
			}
			PrimeSearch order = new PrimeSearch();
			// The order is sized to the eight slots.
			order.Initialize(8);
			List<string> chosen = new List<string>();
			// The method is an instance method, so a panel is opened only to serve as its target
			// and is closed right after.
			Assert.True((bool)choose.Invoke(Open(0, 2), new object[] { slots, order, chosen }));
			Close();
			// The only complete assignment gives item0..item6 to slots 0..6 and "x" to slot 7, so
			// eight distinct items prove the search backed out of any earlier "x".
			Assert.Equal(8, chosen.Distinct().Count());
			Assert.Equal("x", slotType.GetField("Item").GetValue(slots[7]));
		}
	}

	[Fact]
	public void BackgroundPositionIsClampedToTheScaledOverflow()
	{
		HiddenObjectPanel panel = Open(0, 2);
		// A 2048 x 1024 background covering 1024 x 768 is scaled 0.75, leaving 256 to either side.
		Assert.Equal(0.75f, panel.MainTransform.localScale.x);
		// 2048 × 0.75 = 1536 wide against 1024 leaves 512, or ±256. 1024 × 0.75 = 768 exactly
		// fills the height, so y always clamps to 0. So 5000 clamps to 256, -5000 clamps to -256,
		// and 100 is kept.
		Assert.Equal(new Vector3(256f, 0f, 0f), panel.GetClampedBackgroundPosition(new Vector3(5000f, 300f, 0f)));
		Assert.Equal(new Vector3(-256f, 0f, 0f), panel.GetClampedBackgroundPosition(new Vector3(-5000f, -300f, 0f)));
		Assert.Equal(new Vector3(100f, 0f, 0f), panel.GetClampedBackgroundPosition(new Vector3(100f, 0f, 0f)));
		Close();
	}

	[Fact]
	public void SilhouetteLevelDrawsThumbnailsWithTheSilhouetteMaterial()
	{
		// Chapter 2 page 2 is a silhouette level, so its first thumbnail carries the Silhouette
		// material. Ordinary pages leave every thumbnail's material null.
		Assert.Equal("Silhouette", Thumbnails(Open(1, 1)).First().material.name);
		Close();
		Assert.All(Thumbnails(Open(0, 2)), image => Assert.Null(image.material));
		Close();
	}

	[Fact]
	public void FiveMissedClicksFlashTheHintButtonAndOptionsPause()
	{
		HiddenObjectPanel panel = Open(0, 2);
		UnityEngine.UI.Image hint = panel.transform.Find("hintButton").GetComponent<UnityEngine.UI.Image>();
		Color before = hint.color;
		// Four misses, then a 0.2 s wait, must leave the hint button's colour unchanged; the fifth
		// miss must change it.
		for (int i = 0; i < 4; i++)
		{
			Player.Execute("click missedClickCatcher");
		}
		Player.Wait(0.2f);
		Assert.Equal(before, hint.color);
		Player.Execute("click missedClickCatcher");
		Player.Wait(0.2f);
		Assert.NotEqual(before, hint.color);

		// Options pause both the panel and GameStateManager, and the back button resumes the
		// panel.
		Player.Execute("click HiddenObjectPanel/optionsButton");
		Assert.True(panel.Paused);
		Assert.True(GameStateManager.Instance.GamePaused);
		Player.Execute("click GameOptionsPanel/backButton");
		Assert.False(panel.Paused);
		Close();
	}

	[Fact]
	public void FindingAnObjectBurstsOverItAndEndsEveryHintPulse()
	{
		HiddenObjectPanel panel = Open(0, 2);
		// An object off the x origin is chosen, so a burst left at the origin would fail the
		// position check.
		HiddenObject found = panel.HiddenObjects.First(o => o.transform.localPosition.x != 0f);
		// The second pulse starts while the first, begun 0.3 s earlier, still runs; the click must
		// end both.
		found.PlayHintPulse();
		Player.Wait(0.3f);
		found.PlayHintPulse();
		found.OnClicked();
		Transform burst = GameObject.Find("FoundObjectBurst(Clone)").transform;
		// The burst must sit over the object's world position, to within one decimal place.
		Assert.Equal(found.transform.position.x, burst.position.x, 1);
		Assert.Equal(found.transform.position.y, burst.position.y, 1);
		Player.Wait(0.6f);
		// 0.6 s after the click the image is back to plain white, so no pulse is still tinting it.
		Assert.Equal(Color.white, found.Image.color);
		Close();
	}

	[Fact]
	public void LevelDefinitionsReadTheEditorLevelFile()
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		// Console output is captured while the definitions load and restored before the assertion,
		// so later output reaches the real console.
		Console.SetOut(output);
		HiddenObjectLevelDefinition.LoadDefinitions();
		Console.SetOut(console);
		Assert.Contains("Level: level-1-gym", output.ToString());
	}

	private static HiddenObjectPanel Open(int chapter, int page)
	{
		// Indices are 0-based and are set before the panel is added; the 0.5 s wait lets the page
		// set up before Instance is returned.
		ChapterManager.Instance.SelectedChapterIndex = chapter;
		ChapterManager.Instance.SelectedPageIndex = page;
		PanelManager.Instance.AddPanel("HiddenObjectPanel");
		Player.Wait(0.5f);
		return HiddenObjectPanel.Instance;
	}

	private static void Close()
	{
		// The short wait lets the removal take effect before the next Open.
		PanelManager.Instance.RemovePanel("HiddenObjectPanel");
		Player.Wait(0.1f);
	}

	private static IEnumerable<UnityEngine.UI.Image> Thumbnails(HiddenObjectPanel panel)
	{
		// Every GameImage under the "thumbnails" child, as its Image component.
		return panel.transform.Find("thumbnails").GetComponentsInChildren<GameImage>().Select(image => image.Image);
	}
}
