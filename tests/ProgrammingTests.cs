/*
 * Tests the programming pages in two ways. ProgrammingJobTests drives the play program through
 * PlayPage scripts that click and drag command tiles, run the puppy and wait. The scripts wait out
 * the camera intro first, and the tests check printed lines, show listings and the save.
 * ProgrammingRuleTests works in the in-process game, where the Level fixture opens chapter 6's
 * level once for the class. Run repaints that level's CellGrid from row strings, places the puppy,
 * queues commands, runs them while capturing console output, and reports the end cell and whether
 * the negative sound played. Tests that open another level reopen chapter 6's level at the end,
 * because later tests reach the panel through the static m_panel.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Issue 8 jobs through the start: a programming page from its introduction to the recap, loops,
/// the recap's rewards, each chapter's own lesson, the commands help, puppy training and the photo.
/// </summary>
public class ProgrammingJobTests
{
	/// <summary>
	/// A programming page, once its camera intro is over.
	/// </summary>
	private static string PlayPage(int chapter, int page, string script, string dir = null, float wait = 6.5f)
	{
		// Only the intro wait differs from Harness.PlayPage; no title commands are added.
		return Harness.PlayPage(chapter, page, script, dir, wait);
	}

	/// <summary>
	/// Appending a command name gives a command-bar tile, e.g. Tile + "Move" clicks
	/// commandBarTransform/Command(Clone)/commandMove.
	/// </summary>
	private const string Tile = "click commandBarTransform/Command(Clone)/command";
	/// <summary>
	/// Seven commands ending in Bark for chapter 6 page 3, then a click on the puppy to run them
	/// and 16 s to finish. Two tests expect it to reach the goal.
	/// </summary>
	private const string LastPageSolution = "wait 2\n" + Tile + "Move\n" + Tile + "JumpUp\n" + Tile + "Crawl\n" + Tile + "Move\n" + Tile + "HoverUp\n"
		+ Tile + "HoverDown\n" + Tile + "Bark\nclick Puppy(Clone)\nwait 16\n";

	[Fact]
	public void ProgrammingPageTeachesRunsAndReachesTheGoalWithItsStars()
	{
		string dir = Harness.NewDataDir();
		// The script shows the first tutorial line, adds two Moves and runs them, then trashes the
		// program. It then drags tiles in, drops one on the background to take it out, and moves a
		// JumpUp between slots before showing the program and running it.
		string[] shows = Harness.Shows(PlayPage(0, 5, "show\n" + Tile + "Move\nwait 0.5\n" + Tile + "Move\nshow\nclick Puppy(Clone)\nwait 3\n"
			+ "click trashButton\nwait 0.5\nshow\nwait 1.5\n"
			+ "drag commandBarTransform/Command(Clone)/commandMove slot0\ndrag commandBarTransform/Command(Clone)/commandJumpUp slot0\n" + Tile + "Move\n"
			+ "drag programBarGrid/Command(Clone)/commandJumpUp ppBackground\ndrag commandBarTransform/Command(Clone)/commandJumpUp slot0\n"
			+ "drag programBarGrid/Command(Clone)/commandJumpUp slot2\nshow\ndrag programBarGrid/Command(Clone)/commandJumpUp slot0\n"
			+ "click Puppy(Clone)\nwait 4\nshow\nclick doneButton\nwait 1\n", dir));
		Assert.Contains("\"" + Harness.Line("PROGRAMMING_TUTORIAL_1") + "\"", shows[0]);
		Assert.Contains("AnimatedFinger(Clone)", shows[0]);
		Assert.Contains("\"" + Harness.Line("PROGRAMMING_TUTORIAL_3") + "\"", shows[1]);
		Assert.Contains("\"" + Harness.Line("PUPPY_COMMAND_TUTORIAL_JUMPUP") + "\"", shows[2]);
		// The program bar read from the fourth show must be Move, JumpUp, Move.
		Assert.Equal(new[] { "Move", "JumpUp", "Move" }, Program(shows[3]));
		// The run happens between the fourth and fifth shows, so both segments are searched.
		Assert.Contains("GOAL!!", shows[4] + shows[3]);
		Assert.Contains("ProgrammingRecapPanel", shows[4]);
		Assert.Contains("star3", shows[4]);
		// The first completion of this page asks for a rating, whose answer saves the coding charms.
		Assert.Equal(1.0, ((Hashtable)Harness.SaveFile(dir)["charms"])["MEGA_STAR_CODER"]);
		Assert.Equal(1.0, ((Hashtable)Harness.SaveFile(dir)["charms"])["SUPER_STAR_CODER"]);
	}

	[Fact]
	public void LoopRepeatsItsCommandsAfterTheLoopLesson()
	{
		// The 30 s wait lets the loop lesson play out. The loop is then added and deleted, added
		// again around three Moves, stretched by dragging its right handle to slot 2, and stepped
		// with five loop-count clicks.
		string[] shows = Harness.Shows(PlayPage(1, 5, "show\nwait 30\nclick loopButton\nclick deleteButton\nshow\nclick loopButton\nwait 0.1\n"
			+ "drag commandBarTransform/Command(Clone)/commandMove slot0\n" + Tile + "Move\n" + Tile + "Move\n"
			+ "drag rightUIDragHandler slot2\n" + string.Concat(Enumerable.Repeat("click loopCountButton\n", 5)) + "show\nclick Puppy(Clone)\nwait 12\nshow\n"));
		Assert.Contains("\"" + Harness.Line("LOOP_TUTORIAL_1") + "\"", shows[0]);
		Assert.DoesNotContain("LoopCommand(Clone)", shows[1]);
		Assert.Contains("loopText \"3\"", shows[2]);
		// Nine Move steps in the run, matching three Moves repeated three times.
		Assert.Equal(9, Regex.Matches(shows[2], "ProcessCommand - Move").Count);
		Assert.Contains("ProgrammingRecapPanel", shows[3]);
	}

	[Fact]
	public void RecapAwardsCodingCharmsUnlocksTrainingAndGoesOn()
	{
		string dir = Harness.NewDataDir();
		// After the intro and 8 s more, two Moves and four Pushes solve chapter 5's page.
		string[] shows = Harness.Shows(PlayPage(4, 5, "wait 8\n" + Tile + "Move\n" + Tile + "Move\n" + string.Concat(Enumerable.Repeat(Tile + "Push\n", 4))
			+ "click Puppy(Clone)\nwait 12\nshow\nclick doneButton\nwait 1\nshow\n", dir));
		Assert.Contains("\"" + Harness.Line("CHAPTER_5_GOOD_JOB") + "\"", shows[0]);
		Assert.Contains("ChapterSelectPanel", shows[1]);
		Hashtable save = Harness.SaveFile(dir);
		// Finishing chapter 5 adds the alert that unlocks puppy-training level 5.
		Assert.Contains("puppyTrainingLevelUnlocked.level5", ((ArrayList)save["alerts"]).Cast<string>());
		// Chapter 5 sits at index 4 of chapters; its rating is saved as 3.0.
		Assert.Equal(3.0, ((Hashtable)((ArrayList)save["chapters"])[4])["starRating"]);
	}

	[Theory]
	[InlineData(2, 5, "wait 1\nshow\n", "PUPPY_PROGRAMMING_KICK_BOXES", "AnimatedFinger(Clone)")]
	[InlineData(3, 5, "wait 17\nclick commandBarTransform/Command(Clone)/commandJumpDown\n" + Tile + "Move\n" + Tile + "Activate\n" + Tile + "Move\n" + Tile + "Move\n"
		+ Tile + "Activate\n" + Tile + "Move\n" + Tile + "Activate\nclick Puppy(Clone)\nwait 14\nclick trashButton\n" + Tile + "Move\n" + Tile + "Move\n" + Tile + "Activate\n"
		+ Tile + "Move\n" + Tile + "Move\n" + Tile + "Activate\nclick Puppy(Clone)\nwait 12\nshow\n", "CHAPTER_4_GOOD_JOB", "Sfx: sfx_floor_piano_g_2")]
	[InlineData(4, 5, "show\n", "PUPPY_PROGRAMMING_PUSH_WAGON", "commandPush")]
	[InlineData(5, 2, LastPageSolution + "show\n", "CHAPTER_6_GOOD_JOB", "Sfx: puppy_bark")]
	public void EachChapterHasItsOwnLesson(int chapter, int page, string script, string lineId, string expected)
	{
		// Chapter index 4 has a shorter camera intro, so only that row waits 4.5 s.
		string output = PlayPage(chapter, page, script, null, chapter == 4 ? 4.5f : 6.5f);
		// Each row's line id must appear as quoted text, next to its own expected sound, tile or
		// tutorial element.
		Assert.Contains("\"" + Harness.Line(lineId) + "\"", output);
		Assert.Contains(expected, output);
	}

	[Fact]
	public void ProgramReachesItsGoalAfterCharmsClosedTheTitleOptions()
	{
		// Before play, the title's options open the charms panel and close it again; the level
		// must still reach its goal afterwards.
		string output = Harness.PlayPage(5, 2, LastPageSolution, null, 6.5f,
			"click TitlePanel/optionsButton\nclick TitleOptionsPanel/charmsButton\nclick CharmsPanel/backButton\n");
		Assert.Contains("GOAL!!", output);
	}

	[Fact]
	public void CommandsHelpListsEveryCommandExplainsOneAndPausesTheLevel()
	{
		// Two commands are queued and the run starts; the command list opens at once, one entry is
		// clicked, and the list is closed.
		string output = PlayPage(5, 2, "wait 2\n" + Tile + "JumpUp\n" + Tile + "Crawl\nclick Puppy(Clone)\nclick commandListButton\nwait 3\nshow\n"
			+ "click PuppyCommandGridItem(Clone)/iconContainer/commandKick\nwait 1\nshow\nclick closeButton\nwait 3\n");
		string[] shows = Harness.Shows(output);
		// Fifteen command entries, each shown as a button.
		Assert.Equal(15, Regex.Matches(shows[0], "PuppyCommandGridItem\\(Clone\\) \\[Button\\]").Count);
		Assert.Contains("\"" + Harness.Line("PUPPY_COMMAND_TUTORIAL_KICK") + "\"", shows[1]);
		int close = output.IndexOf("> click closeButton");
		// JumpUp is processed before the list opens, but Crawl only after it closes, so the level
		// waits while the help is open.
		Assert.True(output.IndexOf("ProcessCommand - JumpUp") < output.IndexOf("> click commandListButton"));
		Assert.True(output.IndexOf("ProcessCommand - Crawl") > close);
	}

	[Fact]
	public void PuppyTrainingLevelsUnlockWithTheChapterAndReturnToTheClueBook()
	{
		string dir = Harness.NewDataDir();
		// The save has three chapters fully completed and an unread alert for training level 3.
		File.WriteAllText(Path.Combine(dir, "save.json"), "{\"puppyName\":\"Rex\",\"alerts\":[\"puppyTrainingLevelUnlocked.level3\"],\"chapters\":["
			+ string.Join(",", Enumerable.Repeat("{\"pagesCompleted\":[true,true,true,true,true,true]}", 3)) + "]}");
		// The route goes title, clue book, programming tab, training level 3, a three-command
		// solution, then back to chapter 1's sixth page.
		string[] shows = Harness.Shows(Harness.Play("wait 3\nclick TitlePanel/playButton\nwait 2\nclick cluebookButton\nwait 2\nclick programmingTabButton\nwait 1\nshow\n"
			+ "click level3\nwait 8\nshow\n" + Tile + "Move\n" + Tile + "Activate\n" + Tile + "Move\nclick Puppy(Clone)\nwait 12\nshow\n"
			+ "click chapter1\nwait 1\nclick page6\nwait 3\nshow\n", dir));
		// With three chapters done, level 3 is enabled and level 4 is not.
		Assert.Contains("level4 [Button off]", shows[0]);
		Assert.Contains("level3 [Button]", shows[0]);
		Assert.Contains("levelNumberTextField \"3\"", shows[1]);
		Assert.Contains("ppTech0", shows[1]);
		Assert.Contains("Elevator Moved", shows[1]);
		Assert.Contains("Sfx: ui_star_earned_1", shows[1]);
		Assert.Contains("CluebookPanel", shows[2]);
		// Playing the level clears its unlock alert from the save.
		Assert.DoesNotContain("puppyTrainingLevelUnlocked.level3", ((ArrayList)Harness.SaveFile(dir)["alerts"]).Cast<string>());
		Assert.Contains("commandJumpUp", shows[3]);
		// A normal programming page opened afterwards has commands but no training level number.
		Assert.DoesNotContain("levelNumberContainer", shows[3]);
	}

	[Fact]
	public void CameraButtonFlashesAndSavesThePhoto()
	{
		string dir = Harness.NewDataDir();
		// The photo is taken right after the page intro.
		string output = PlayPage(0, 5, "click cameraButton\nwait 0.5\nshow\n", dir);
		Assert.Contains("Sfx: ui_camera_shutter_1", output);
		Assert.Contains("PhotoPanel", Harness.Shows(output)[0]);
		// The photo is written under CameraRoll inside the run's own data directory.
		Assert.NotEmpty(Directory.GetFiles(Path.Combine(dir, "CameraRoll")));
	}

	/// <summary>
	/// The commands in the program bar of a show listing.
	/// </summary>
	private static string[] Program(string show)
	{
		// Needs "programBarGrid" before "programBarSlots" in the listing, or Substring throws. The
		// slice leaves out the command bar's tiles.
		string bar = show.Substring(show.IndexOf("programBarGrid"));
		bar = bar.Substring(0, bar.IndexOf("programBarSlots"));
		// Lines holding only indentation and "command<Name>" give the name, e.g. "  commandMove"
		// gives "Move".
		return Regex.Matches(bar, "^ +command(\\w+)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();
	}
}

/// <summary>
/// The puppy's rules on real levels: each command's legality, loop stepping, drops around loops and
/// loop spans.
/// </summary>
[Collection("Game")]
public class ProgrammingRuleTests : IClassFixture<ProgrammingRuleTests.Level>
{
	/// <summary>
	/// Chapter 6's level, open while the class runs.
	/// </summary>
	public class Level : IDisposable
	{
		public Level()
		{
			// Opened once for the whole class; tests that switch levels reopen this one.
			Open(5, 2);
		}

		public void Dispose()
		{
			// Removes whichever programming panel is open when the class ends.
			PanelManager.Instance.RemovePanel("ProgrammingPanel");
			Player.Wait(0.1f);
		}
	}

	/// <summary>
	/// Static because the static Open sets it, both from the fixture and from tests that switch
	/// levels; it always points at the latest panel.
	/// </summary>
	private static ProgrammingPanel m_panel;
	/// <summary>
	/// The console output of the last Run, for tests that check sounds or GOAL.
	/// </summary>
	private string m_output;

	/// <summary>
	/// Opens a programming page (0-based) and waits out its introduction.
	/// </summary>
	private static void Open(int chapter, int page)
	{
		// Any open panel is removed first, so only one programming panel exists.
		PanelManager.Instance.RemovePanel("ProgrammingPanel");
		Player.Wait(0.1f);
		ProgrammingPanel.TutorialLevel = -1;
		ChapterManager.Instance.SelectedChapterIndex = chapter;
		ChapterManager.Instance.SelectedPageIndex = page;
		m_panel = PanelManager.Instance.AddPanel("ProgrammingPanel").GetComponent<ProgrammingPanel>();
		Player.Wait(0.5f);
		// Polls at 0.1 s up to 300 times, 30 s at most, until the panel stops executing.
		for (int i = 0; i < 300 && m_panel.IsExecuting; i++)
		{
			Player.Wait(0.1f);
		}
	}

	/// <summary>
	/// Lays out the 7 x 3 grid of chapter 6's level from rows given top first ('.' Empty, '#' Block,
	/// 'c' Crawl, 'k' Kickable, 'p' Pushable, 'a' Activatable, 'b' Bark), places the puppy and runs
	/// the commands; returns where it ends and whether an error was shown.
	/// </summary>
	private (int x, int y, bool error) Run(string[] rows, int x, int y, int direction, bool hovering, params Command[] commands)
	{
		for (int r = 0; r < rows.Length; r++)
		{
			for (int c = 0; c < rows[r].Length; c++)
			{
				// Rows come top first but the grid's first index counts from the bottom. With
				// three rows, rows[0] fills grid row 2 and rows[2] fills row 0, so in "......b"
				// the bark cell is x 6, y 0.
				Cell cell = m_panel.CellGrid[rows.Length - 1 - r, c];
				// Any character other than . # c k p a, including 'b', becomes Bark.
				cell.CellType = ".#ckpab".IndexOf(rows[r][c]) switch { 0 => CellType.Empty, 1 => CellType.Block, 2 => CellType.Crawl, 3 => CellType.Kickable,
					4 => CellType.Pushable, 5 => CellType.Activatable, _ => CellType.Bark };
				// Kickable, pushable and activatable cells get a plain object; all other cells get
				// none.
				cell.CellGameObject = "kpa".Contains(rows[r][c]) ? new GameObject("cellObject") : null;
			}
		}
		return Run(x, y, direction, hovering, commands);
	}

	/// <summary>
	/// The grid is left as last painted, so tests calling this overload run on the previous layout.
	/// </summary>
	private (int x, int y, bool error) Run(int x, int y, int direction, bool hovering, params Command[] commands)
	{
		// The previous program is cleared, and a tick passes, before the new commands go straight
		// into CommandList.
		m_panel.ClearCommandList();
		Player.Wait(0.1f);
		m_panel.Puppy.GridPosition = new IntVector2(x, y);
		m_panel.Puppy.Direction = direction;
		m_panel.Puppy.Hovering = hovering;
		foreach (Command command in commands)
		{
			m_panel.CommandList.Add(CommandButton.CreateButton(command));
		}
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		m_panel.RunCommands();
		// Polls at 0.1 s up to 100 times, then waits 0.5 s more so late sounds are captured too.
		for (int i = 0; i < 100 && m_panel.IsExecuting; i++)
		{
			Player.Wait(0.1f);
		}
		Player.Wait(0.5f);
		Console.SetOut(console);
		m_output = output.ToString();
		// An error means the negative puppy sound played at some point during the run.
		return (m_panel.Puppy.GridPosition.x, m_panel.Puppy.GridPosition.y, output.ToString().Contains("Sfx: puppy_negative"));
	}

	/// <summary>
	/// A bare floor with a bark cell at x 6 on the bottom row.
	/// </summary>
	private static readonly string[] Flat = { ".......", ".......", "......b" };

	/// <summary>
	/// Each row gives a layout, the start x, y and direction, one command, then the expected end
	/// cell and error. Direction 1 faces increasing x and -1 faces decreasing x, as the edge cases
	/// show.
	/// </summary>
	[Theory]
	[InlineData(new[] { ".......", ".......", "......b" }, 1, 0, 1, Command.Move, 2, 0, false)]
	[InlineData(new[] { ".......", ".......", "......b" }, 6, 0, 1, Command.Move, 6, 0, true)]    // edge
	[InlineData(new[] { ".......", ".......", "......b" }, 0, 0, -1, Command.Move, 0, 0, true)]   // edge behind
	[InlineData(new[] { ".......", ".......", "......b" }, 1, 1, 1, Command.Move, 1, 1, true)]    // air below
	[InlineData(new[] { ".......", ".......", "..#...b" }, 1, 0, 1, Command.Move, 1, 0, true)]    // block
	[InlineData(new[] { ".......", ".......", "..k...b" }, 1, 0, 1, Command.Move, 1, 0, true)]    // kickable
	[InlineData(new[] { ".......", ".......", "..p...b" }, 1, 0, 1, Command.Move, 1, 0, true)]    // pushable
	[InlineData(new[] { ".......", ".......", "..c...b" }, 1, 0, 1, Command.Move, 1, 0, true)]    // Move may not enter a crawl cell
	[InlineData(new[] { ".......", ".......", "..c...b" }, 1, 0, 1, Command.Crawl, 2, 0, false)]
	[InlineData(new[] { ".......", ".......", "..a...b" }, 1, 0, 1, Command.Roll, 1, 0, true)]    // Crawl and Roll only into crawl or empty cells
	public void MovingForwardNeedsRoomAndGroundAhead(string[] rows, int x, int y, int direction, Command command, int endX, int endY, bool error)
	{
		Assert.Equal((endX, endY, error), Run(rows, x, y, direction, false, command));
	}

	[Fact]
	public void HoverRisesIntoEmptyRowsAndAllowsOnlyMovesTurnsAndHovers()
	{
		// A hover rises one row from the ground; a block above stops it; hovering down while not
		// hovering is an error.
		Assert.Equal((1, 1, false), Run(Flat, 1, 0, 1, false, Command.HoverUp));
		Assert.Equal((1, 0, true), Run(new[] { ".......", ".#.....", "......." }, 1, 0, 1, false, Command.HoverUp));
		Assert.Equal((1, 0, true), Run(Flat, 1, 0, 1, false, Command.HoverDown));
		// While hovering in the top row the puppy passes over the block. Two TurnArounds restore
		// its direction, so it ends two columns ahead.
		Assert.Equal((3, 2, false), Run(new[] { ".......", ".......", "..#...b" }, 1, 2, 1, true, Command.Move, Command.TurnAround, Command.TurnAround, Command.Move));
		// On the previous layout, barking while hovering is refused.
		Assert.Equal((1, 2, true), Run(1, 2, 1, true, Command.Bark));
		// Hover down sinks a row at a time and stops hovering over something solid.
		Assert.Equal((2, 1, false), Run(2, 2, 1, true, Command.HoverDown));
		Assert.False(m_panel.Puppy.Hovering);
		// Column 1 holds no block, so two hover-downs bring the puppy to the ground.
		Assert.Equal((1, 0, false), Run(1, 2, 1, true, Command.HoverDown, Command.HoverDown));
	}

	[Fact]
	public void JumpsLandOnBlocksOrFall()
	{
		string[] step = { ".......", ".......", "..#...b" };
		string[] ledge = { ".......", "..#....", "..#...b" };
		// With a block at x 2, y 0, JumpUp from x 1 lands on it at x 2, y 1.
		Assert.Equal((2, 1, false), Run(step, 1, 0, 1, false, Command.JumpUp));
		Assert.Equal((1, 0, true), Run(ledge, 1, 0, 1, false, Command.JumpUp));         // a block above the block
		// In the top row the target row is off the grid.
		Assert.Equal((1, 2, true), Run(new[] { "..#....", ".......", "......b" }, 1, 2, 1, false, Command.JumpUp));   // no row above the top
		// The arcing jump rises a row, then falls to the ground.
		Assert.Equal((3, 0, false), Run(step, 2, 1, 1, false, Command.JumpUp));
		// Over a gap onto a block two columns ahead only in chapter 6.
		Assert.Equal((3, 1, false), Run(new[] { ".......", ".......", "...#..b" }, 1, 0, 1, false, Command.JumpUp));
		// The chapter index is switched to 1 only for one run and then restored, so later runs
		// still follow chapter 6's rules.
		int chapter = ChapterManager.Instance.SelectedChapterIndex;
		ChapterManager.Instance.SelectedChapterIndex = 1;
		// On the gap layout, chapter 2's jump goes only one column ahead and stays on the ground.
		Assert.Equal((2, 0, false), Run(1, 0, 1, false, Command.JumpUp));
		ChapterManager.Instance.SelectedChapterIndex = chapter;
		// From the top of the two-block column, JumpDown lands on the ground one column ahead.
		Assert.Equal((3, 0, false), Run(ledge, 2, 2, 1, false, Command.JumpDown));
		// Facing left from x 3, y 2, the cell ahead is empty but the block at x 2, y 1 lies
		// beneath it.
		Assert.Equal((3, 2, true), Run(ledge, 3, 2, -1, false, Command.JumpDown));      // a block below the cell ahead
	}

	[Fact]
	public void KickEmptiesTheCellAhead()
	{
		Run(new[] { ".......", ".......", "..k...b" }, 1, 0, 1, false, Command.Kick, Command.Move);
		// CellGrid is indexed [y, x], so [0, 2] is the kicked cell; the following Move enters it.
		Assert.Equal(CellType.Empty, m_panel.CellGrid[0, 2].CellType);
		Assert.Equal(2, m_panel.Puppy.GridPosition.x);
		// Kicking an empty cell is an error.
		Assert.Equal((1, 0, true), Run(Flat, 1, 0, 1, false, Command.Kick));
	}

	[Fact]
	public void PushMovesThePushableAndThePuppyIntoItsCell()
	{
		// A cell object that is not a pushable stays, and so does the puppy.
		Assert.Equal((1, 0, true), Run(new[] { ".......", ".......", "..p...b" }, 1, 0, 1, false, Command.Push));
		GameObject wagon = new GameObject("wagon", typeof(RectTransform));
		// A real PushableObject at grid cell (2, 0), on the layout painted just before.
		wagon.AddComponent<PushableObject>().GridCoords = new Vector2(2f, 0f);
		Assert.Equal((2, 0, false), Run(1, 0, 1, false, Command.Push));
		// After the push the bottom-row cell at x 4 holds the pushable.
		Assert.Equal(CellType.Pushable, m_panel.CellGrid[0, 4].CellType);
		// Destroyed so later runs don't meet this wagon.
		UnityEngine.Object.Destroy(wagon);
		Assert.Equal((1, 0, true), Run(Flat, 1, 0, 1, false, Command.Push));
	}

	[Fact]
	public void BarkSucceedsOnlyOnABarkCell()
	{
		// Barking away from a bark cell plays the bark sound but does not reach the goal.
		Run(Flat, 5, 0, 1, false, Command.Bark);
		Assert.Contains("Sfx: puppy_bark", m_output);
		Assert.DoesNotContain("GOAL!!", m_output);
		// Here the bark cell at x 5, y 1 stands on a block, with the puppy on it.
		Run(new[] { ".......", ".....b.", ".....#." }, 5, 1, 1, false, Command.Bark);
		Assert.Contains("GOAL!!", m_output);
		// Reopening gives the remaining tests a fresh panel after the goal was reached.
		Open(5, 2);
	}

	[Fact]
	public void ActivateWorksOnActivatableCellsOrThroughTheChapterState()
	{
		// The puppy stands on the activatable cell at x 1 and activates it without error.
		Assert.Equal((1, 0, false), Run(new[] { ".......", ".......", ".a....b" }, 1, 0, 1, false, Command.Activate));
		Assert.Equal((1, 0, true), Run(Flat, 1, 0, 1, false, Command.Activate));
		// Chapter 4's piano keys are ordinary cells on columns 6-13 that its state activates.
		Open(3, 5);
		// Chapter 4's page 6 is opened and x 7 lies within the key columns; x 2 does not.
		Assert.Equal((7, 0, false), Run(7, 0, 1, false, Command.Activate));
		Assert.Equal((2, 0, true), Run(2, 0, 1, false, Command.Activate));
		// Restores chapter 6's level for the rest of the class.
		Open(5, 2);
	}

	[Fact]
	public void DropsAroundALoopMoveOrGrowItsSpan()
	{
		m_panel.ClearCommandList();
		Player.Wait(0.1f);
		// One Move, then the loop brackets: the loop starts at index 1 with no commands, and a
		// null placeholder holds slot 1.
		m_panel.OnCommandClicked(CommandButton.CreateButton(Command.Move));
		m_panel.InvokeLoopBrackets();
		Player.Wait(0.1f);
		LoopCommand loop = m_panel.LoopCommand;
		Assert.Equal((1, 0), (loop.StartIndex, loop.CommandCount));
		Assert.Null(m_panel.CommandList[1]);
		// A drop on the empty loop's slot replaces its placeholder and fills the loop.
		m_panel.OnSlotCommandSet(1, CommandButton.CreateButton(Command.JumpUp));
		Assert.Equal((1, 1), (loop.StartIndex, loop.CommandCount));
		Assert.Equal(2, m_panel.CommandList.Count);
		// Inside the span it grows, before it the loop shifts, after it nothing changes.
		m_panel.OnSlotCommandSet(1, CommandButton.CreateButton(Command.Crawl));
		Assert.Equal((1, 2), (loop.StartIndex, loop.CommandCount));
		m_panel.OnSlotCommandSet(0, CommandButton.CreateButton(Command.Bark));
		Assert.Equal((2, 2), (loop.StartIndex, loop.CommandCount));
		m_panel.OnSlotCommandSet(9, CommandButton.CreateButton(Command.Roll));
		Assert.Equal((2, 2), (loop.StartIndex, loop.CommandCount));
		// A span starting at 2 with two commands covers indexes 2 and 3, so index 3 finds the loop
		// and index 4 does not.
		Assert.Same(loop, m_panel.GetLoopCommandAtIndex(3));
		Assert.Null(m_panel.GetLoopCommandAtIndex(4));
		// Eight at most: clicks past the eighth are ignored.
		for (int i = 0; i < 5; i++)
		{
			m_panel.OnCommandClicked(CommandButton.CreateButton(Command.Move));
		}
		// The list is capped at ProgrammingPanel.MaxCommandCount.
		Assert.Equal(ProgrammingPanel.MaxCommandCount, m_panel.CommandList.Count);
		// Deleting the loop keeps its commands.
		loop.Delete();
		Assert.Equal(ProgrammingPanel.MaxCommandCount, m_panel.CommandList.Count);
		// Deleting the loop keeps the count, and index 2 belongs to no loop any more.
		Assert.Null(m_panel.GetLoopCommandAtIndex(2));
	}

	[Fact]
	public void LoopSteppingRepeatsTheSpanLoopCountTimes()
	{
		m_panel.ClearCommandList();
		Player.Wait(0.1f);
		for (int i = 0; i < 4; i++)
		{
			m_panel.OnCommandClicked(CommandButton.CreateButton(Command.Move));
		}
		// Four Moves, then the loop brackets, which add a placeholder at the end, so the list
		// holds five entries.
		m_panel.InvokeLoopBrackets();
		Player.Wait(0.1f);
		// The span is set to indexes 2 and 3.
		m_panel.LoopCommand.StartIndex = 2;
		m_panel.LoopCommand.CommandCount = 2;
		// After the two increments the span runs three times in all.
		m_panel.LoopCommand.IncrementLoop();
		m_panel.LoopCommand.IncrementLoop();
		// Index 0 lies outside the span, so no loop is current, and no repeats are pending when
		// stepping starts.
		m_panel.CurrentLoopCommand = m_panel.GetLoopCommandAtIndex(0);
		m_panel.LoopsRemaining = 0;
		var steps = new System.Collections.Generic.List<int> { 0 };
		// Each index returned is recorded, the last one as well; stepping ends once the index
		// reaches the list's count, 5. So the sequence is 0, 1, then 2, 3 three times, then 4 and
		// 5.
		for (int i = 0; i < m_panel.CommandList.Count; steps.Add(i))
		{
			i = m_panel.IncrementProcessCommandList(i);
		}
		Assert.Equal(new[] { 0, 1, 2, 3, 2, 3, 2, 3, 4, 5 }, steps);
	}
}
