/*
 * Two test classes cover the title flow. TitleJobTests run whole games through Harness.Play with a
 * script of wait, click, type, key and show commands, an optional data directory and optional
 * environment variables; they check the printed output and the save file. Harness.Shows splits
 * that output into one entry per show command, which is what the indexes here rely on.
 * TitleRuleTests run inside the "Game" collection and call the managers of the booted game
 * directly. The e-mail test starts a one-request TCP listener as the HTTP proxy so that it can
 * capture what the game posts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

/// <summary>
/// Issue 3 jobs through the start: boot, sound options, clear save data, age gate, e-mail, charms.
/// </summary>
public class TitleJobTests
{
	/// <summary>
	/// Waits, then opens the options panel from the title; every options and age-gate script starts
	/// with this prefix.
	/// </summary>
	private const string Options = "wait 3\nclick TitlePanel/optionsButton\n";
	/// <summary>
	/// From the options panel, the e-mail button brings up the AgeGatePanel, as the age-gate test
	/// checks.
	/// </summary>
	private const string ToAgeGate = Options + "click TitleOptionsPanel/emailButton\n";
	/// <summary>
	/// A fixed seed makes the age-gate code repeat from run to run, so the code that Code() reads
	/// matches a later run with the same seed.
	/// </summary>
	private static readonly Dictionary<string, string> s_seed = new Dictionary<string, string> { { "GAME_RANDOM_SEED", "7" } };
	/// <summary>
	/// Each word sits at the index of its digit, so Array.IndexOf turns a spelled word into its
	/// digit.
	/// </summary>
	private static readonly string[] s_words = { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine" };

	[Fact]
	public void StartShowsTitleWithMusicAndAnalytics()
	{
		string output = Harness.Play("wait 3\nshow\n");
		Assert.Contains("TitlePanel", output);
		Assert.Contains("playButton", output);
		Assert.Contains("Music: title_full", output);
		Assert.Contains("Title Screen", output);
	}

	[Fact]
	public void SoundOptionsFlipAndAreKeptAfterRestart()
	{
		string dir = Harness.NewDataDir();
		// A fresh directory makes the first show read MUSIC: ON. After both toggles, the last show
		// reads MUSIC: OFF and SOUND: OFF.
		string first = Harness.Play(Options + "show\nclick musicButton\nclick soundButton\nshow\n", dir);
		Assert.Contains("\"MUSIC: ON\"", first);
		Assert.Contains("\"MUSIC: OFF\"", first);
		Assert.Contains("\"SOUND: OFF\"", first);

		// This second run uses the same directory, so the options show the mutes saved by the
		// first run. The back button then returns to the TitlePanel.
		string second = Harness.Play(Options + "show\nclick TitleOptionsPanel/backButton\nshow\n", dir);
		string[] shows = Harness.Shows(second);
		Assert.Contains("\"MUSIC: OFF\"", shows[0]);
		Assert.Contains("\"SOUND: OFF\"", shows[0]);
		Assert.DoesNotContain("TitleOptionsPanel", shows[1]);
		Assert.Contains("TitlePanel", shows[1]);
	}

	[Fact]
	public void ClearSaveDataYesResetsAndNoOnlyReturns()
	{
		string dir = Harness.NewDataDir();
		// Seeds a name, a muted Music channel and one completed page, so the test can see whether
		// clearing resets them.
		File.WriteAllText(Path.Combine(dir, "save.json"), "{\"puppyName\":\"Rex\",\"mutedChannels\":[\"Music\"],\"chapters\":[{\"pagesCompleted\":[true]}]}");
		string clear = Options + "click clearSaveDataButton\nshow\n";

		// Entry 0 is taken with the clear dialog open, and entry 1 after the choice.
		string[] no = Harness.Shows(Harness.Play(clear + "click noButton\nshow\n", dir));
		Assert.Contains("ClearSaveDataPanel", no[0]);
		Assert.DoesNotContain("ClearSaveDataPanel", no[1]);
		// MUSIC: OFF after "no" shows the options panel still open, with the seeded mute kept.
		Assert.Contains("\"MUSIC: OFF\"", no[1]);
		Assert.Equal("Rex", Harness.SaveFile(dir)["puppyName"]);

		// "No" left the seeded file as it was, so this run clears the same state.
		string[] yes = Harness.Shows(Harness.Play(clear + "click yesButton\nshow\n", dir));
		Assert.DoesNotContain("ClearSaveDataPanel", yes[1]);
		Assert.Contains("\"MUSIC: ON\"", yes[1]);
		Hashtable saved = Harness.SaveFile(dir);
		Assert.Empty((ArrayList)saved["mutedChannels"]);
		Assert.Equal("", saved["puppyName"]);
		Assert.Equal(false, ((ArrayList)((Hashtable)((ArrayList)saved["chapters"])[0])["pagesCompleted"])[0]);
	}

	[Fact]
	public void AgeGatePassesOnlyTheSpelledCode()
	{
		string code = Code();
		// Shifts each digit up by one, mod 10, so every digit is wrong. For example, "709" becomes
		// "810", because '9' gives (9+1)%10 = 0.
		string wrong = string.Concat(code.Select(c => (char)('0' + (c - '0' + 1) % 10)));
		string[] failed = Harness.Shows(Harness.Play(ToAgeGate + Taps(wrong) + "wait 1\nshow\n", null, s_seed));
		Assert.Contains("AgeGatePanel", failed[0]);
		Assert.DoesNotContain("EmailPanel", failed[0]);

		// Right after the taps the gate still shows. Only after "wait 1" does the EmailPanel
		// replace it, so the pass takes effect after a delay.
		string[] passed = Harness.Shows(Harness.Play(ToAgeGate + Taps(code) + "show\nwait 1\nshow\n", null, s_seed));
		Assert.Contains("AgeGatePanel", passed[0]);
		Assert.Contains("EmailPanel", passed[1]);
		Assert.DoesNotContain("AgeGatePanel", passed[1]);

		// Two taps fill entry1 and entry2, and the backspace clears entry2 again.
		string back = ToAgeGate + Taps(code.Substring(0, 2)) + "click backspaceButton\nshow\n";
		// This run passes no seed, so the taps only fill the entries. Cancel, and Escape after
		// reopening, must both return to the options panel.
		string[] edited = Harness.Shows(Harness.Play(back + "click cancelButton\nshow\nclick emailButton\nkey Escape\nshow\n"));
		Assert.Contains("entry1 \"" + code[0] + "\"", edited[0]);
		Assert.Contains("entry2 \"\"", edited[0]);
		Assert.Contains("TitleOptionsPanel", edited[1]);
		Assert.DoesNotContain("AgeGatePanel", edited[1]);
		Assert.Contains("TitleOptionsPanel", edited[2]);
		Assert.DoesNotContain("AgeGatePanel", edited[2]);
	}

	[Fact]
	public async Task EmailSignUpPostsValidAddressesOnly()
	{
		// The first submit uses "parent", which has no @ sign. It must be rejected with the
		// negative sound and leave the submit form showing. The second submit uses a full address
		// and waits for the post.
		string sign = ToAgeGate + Taps(Code()) + "wait 1\ntype inputField parent\nclick submitButton\nshow\n"
			+ "type inputField parent@example.com\nclick submitButton\nwait 3\nshow\n";
		// Port 0 lets the system pick a free port, which Proxy then reads back.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		// Runs on its own thread and blocks until the game connects.
		Task<string> request = Task.Run(() => Answer(listener));
		string output = Harness.Play(sign, null, Proxy(listener));
		listener.Stop();
		string[] shows = Harness.Shows(output);
		Assert.Contains("Sfx: puppy_negative", output);
		Assert.Contains("submitContainer", shows[0]);
		Assert.Contains("\"Thank you for signing up!\"", shows[1]);
		// The form body is URL-encoded, so the @ sign arrives as %40.
		Assert.Contains("parent%40example.com", await request);

		// This listener only reserves a port number. It is stopped before the run, so the game's
		// connection fails and the failure message shows.
		listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		Dictionary<string, string> closed = Proxy(listener);
		listener.Stop();
		Assert.Contains("\"Sorry, the sign-up could not be sent.", Harness.Shows(Harness.Play(sign, null, closed))[1]);
	}

	[Fact]
	public void CharmsPanelMarksTheEarnedCharmsEachTimeItOpensAndTheyAreSaved()
	{
		string dir = Harness.NewDataDir();
		// Plays chapter 1, page 1 through dress-up and a camera snapshot, which earns Snap Shot
		// Artist. It then opens the charms panel from chapter select.
		string[] shows = Harness.Shows(Harness.Play("wait 3\nclick TitlePanel/charmsButton\nshow\nclick CharmsPanel/backButton\nshow\n"
			+ "click TitlePanel/playButton\nwait 1.5\nclick chapter1\nclick page1\nwait 1.5\nclick closeButton\nclick DressUpPanel/doneButton\n"
			+ "click cameraButton\nwait 1\nclick PhotoPanel/closeButton\nclick hideDuringSnapshot/doneButton\nwait 1.5\n"
			+ "click PageSelectPanel/backButton\nwait 1.5\nclick ChapterSelectPanel/charmsButton\nshow\n", dir));
		Assert.Contains("CharmsPanel", shows[0]);
		Assert.DoesNotContain("earned", shows[0]);
		Assert.DoesNotContain("CharmsPanel", shows[1]);
		// The exact layout puts "earned" on the line right below SNAP_SHOT_ARTIST, before LOOP.
		Assert.Contains("SNAP_SHOT_ARTIST \"Snap Shot Artist\"\n        earned\n      LOOP \"Loop\"\n      CASE_STARTER", shows[2]);
		Assert.Single(Regex.Matches(shows[2], "earned"));
		// The save file holds the charm's value as a number, read back as 1.0.
		Assert.Equal(1.0, (double)((Hashtable)Harness.SaveFile(dir)["charms"])["SNAP_SHOT_ARTIST"]);
		// A new run from the same directory shows the charm as earned on the title's charms panel,
		// so it was loaded from the save.
		Assert.Contains("SNAP_SHOT_ARTIST \"Snap Shot Artist\"\n        earned", Harness.Play("wait 3\nclick TitlePanel/charmsButton\nshow\n", dir));
	}

	/// <summary>
	/// The age-gate code that the seed gives, read from the prompt's spelled digits.
	/// </summary>
	private static string Code()
	{
		string output = Harness.Play(ToAgeGate + "show\n", null, s_seed);
		// Takes the quoted text of numbersToEnterText from the show output, for example "seven,
		// zero, nine".
		string prompt = Regex.Match(output, "numbersToEnterText \"([^\"]*)\"").Groups[1].Value;
		// Maps each comma-separated word to its index, so that example gives "709".
		return string.Concat(prompt.Split(", ").Select(word => Array.IndexOf(s_words, word).ToString()));
	}

	private static string Taps(string digits)
	{
		// Turns each digit into one "click numberN" line, for example "70" into clicks on number7
		// and number0.
		return string.Concat(digits.Select(d => "click number" + d + "\n"));
	}

	private static Dictionary<string, string> Proxy(TcpListener listener)
	{
		string proxy = "http://localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port;
		// Copies the seed and sets both spellings of each proxy variable. The empty NO_PROXY
		// values keep an inherited exclusion list from routing localhost around the listener.
		return new Dictionary<string, string>(s_seed) { { "HTTP_PROXY", proxy }, { "http_proxy", proxy }, { "NO_PROXY", "" }, { "no_proxy", "" } };
	}

	/// <summary>
	/// A stand-in sign-up server: answers one request with 200 and returns its request line and body.
	/// </summary>
	private static string Answer(TcpListener listener)
	{
		using (TcpClient client = listener.AcceptTcpClient())
		{
			NetworkStream stream = client.GetStream();
			StreamReader reader = new StreamReader(stream, Encoding.ASCII);
			// The first line is the HTTP request line, such as the method and path.
			string head = reader.ReadLine();
			int length = 0;
			// The headers end at the first empty line. A null line means the stream closed.
			for (string line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine())
			{
				if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
				{
					// "Content-Length:" is 15 characters long, so the rest of the line is the
					// length.
					length = int.Parse(line.Substring(15).Trim());
				}
			}
			// With ASCII decoding, one char is one byte, so reading Content-Length chars reads the
			// whole body.
			char[] body = new char[length];
			reader.ReadBlock(body, 0, length);
			// An empty 200 reply with Connection: close ends the exchange, so the game sees a
			// successful send.
			byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
			stream.Write(answer, 0, answer.Length);
			// Returns the request line and the body, which the test searches for the encoded
			// address.
			return head + "\n" + new string(body);
		}
	}
}

/// <summary>
/// Issue 3 rules in the booted game: the save file, alerts and image batches.
/// </summary>
[Collection("Game")]
public class TitleRuleTests
{
	[Fact]
	public void SaveWritesEveryPartAndClearResetsThem()
	{
		// Sets every part of the save through the managers, then writes the file and reads the raw
		// JSON back.
		GameStateManager game = GameStateManager.Instance;
		game.PuppyName = "Rex";
		ChapterManager.Instance.GetChapterAtIndex(1).GetPageAtIndex(2).Completed = true;
		ChapterManager.Instance.GetChapterAtIndex(1).SetStarRating(2);
		CharmManager.Instance.IncrementCharmValue("SNAP_SHOT_ARTIST", 2f);
		AlertManager.Instance.RegisterAlert("puppyTrainingLevelUnlocked.level2");
		AudioManager.Instance.ToggleChannelMute(AudioTrack.ChannelType.Sfx);
		game.SetPuppyTutorialLevelComplete(3);
		game.Save();

		Hashtable saved = Saved();
		Assert.Equal("Rex", saved["puppyName"]);
		Hashtable chapter = (Hashtable)((ArrayList)saved["chapters"])[1];
		Assert.Equal(true, ((ArrayList)chapter["pagesCompleted"])[2]);
		Assert.Equal(2.0, chapter["starRating"]);
		Assert.Equal(2.0, ((Hashtable)saved["charms"])["SNAP_SHOT_ARTIST"]);
		Assert.Contains("puppyTrainingLevelUnlocked.level2", ((ArrayList)saved["alerts"]).ToArray());
		Assert.Contains("Sfx", ((ArrayList)saved["mutedChannels"]).ToArray());
		Assert.Contains(3.0, ((ArrayList)saved["tutorialLevelsComplete"]).ToArray());
		// The characters are stored under whatever key CharacterManager defines.
		Assert.True(saved.ContainsKey(CharacterManager.HashTableKey));

		// Clearing rewrites the file, so it is read again. Some checks look at the live managers
		// and others at the file.
		game.ClearSaveData();
		saved = Saved();
		Assert.Equal("", game.PuppyName);
		Assert.False(ChapterManager.Instance.GetChapterAtIndex(1).GetPageAtIndex(2).Completed);
		Assert.Equal(0, ChapterManager.Instance.GetChapterAtIndex(1).StarRating);
		Assert.Equal(0.0, ((Hashtable)saved["charms"])["SNAP_SHOT_ARTIST"]);
		Assert.Empty((ArrayList)saved["alerts"]);
		Assert.False(AudioManager.Instance.IsChannelMuted(AudioTrack.ChannelType.Sfx));
		Assert.Empty((ArrayList)saved["tutorialLevelsComplete"]);
	}

	[Fact]
	public void OptionsPauseWhileOpenAndBackUnpauses()
	{
		// Opening the options panel pauses the game. The back button must unpause it and hide the
		// panel.
		PanelManager.Instance.AddPanel("TitleOptionsPanel");
		Assert.True(GameStateManager.Instance.GamePaused);
		Player.Execute("click TitleOptionsPanel/backButton");
		Assert.False(GameStateManager.Instance.GamePaused);
		Assert.False(PanelManager.Instance.GetPanel("TitleOptionsPanel").activeSelf);
	}

	[Fact]
	public void AlertIdsMatchThemselvesAndTheirParents()
	{
		AlertManager alerts = AlertManager.Instance;
		// Alert ids are dotted paths. A registered id matches itself and its parent prefix, but
		// not a sibling or a partial segment such as "puppyTraining".
		alerts.RegisterAlert("puppyTrainingLevelUnlocked.level4");
		Assert.True(alerts.AlertExists("puppyTrainingLevelUnlocked.level4"));
		Assert.True(alerts.AlertExists("puppyTrainingLevelUnlocked"));
		Assert.False(alerts.AlertExists("puppyTrainingLevelUnlocked.level5"));
		Assert.False(alerts.AlertExists("puppyTraining"));
		alerts.RemoveAlert("puppyTrainingLevelUnlocked.level4", false);
		// Once its only child is removed, the parent no longer matches.
		Assert.False(alerts.AlertExists("puppyTrainingLevelUnlocked"));
	}

	[Fact]
	public void BatchLoadsEveryImageAndUnloadFreesThem()
	{
		bool loaded = false;
		// Unloads first so that the batch must really load. The asset is still null right after
		// LoadBatch, so loading is asynchronous.
		AssetManager.UnloadBatch("characters");
		AssetManager.LoadBatch("characters", () => loaded = true);
		Assert.Null(AssetManager.GetAsset("jackStory"));
		Player.Wait(0.5f);
		Assert.True(loaded);
		AssetManager.ImageAsset image = (AssetManager.ImageAsset)AssetManager.GetAsset("jackStory");
		Assert.Equal(400, image.Width);
		Assert.NotNull(AssetManager.GetAsset("gustaveStory"));
		AssetManager.UnloadBatch("characters");
		Assert.Null(AssetManager.GetAsset("jackStory"));
		Assert.Null(AssetManager.GetAsset("gustaveStory"));
	}

	[Fact]
	public void BatchesAndLoadsOfOneAssetAtOnceEachCompleteOnce()
	{
		// Two batches at once each reach 1 once, and no progress goes past it.
		int hog = 0, cluebook = 0;
		float most = 0f;
		// Keeps the highest progress value reported by either batch.
		AssetManager.AssetManagerProgressHandler onProgress = progress => most = Math.Max(most, progress);
		AssetManager.OnProgress += onProgress;
		AssetManager.UnloadBatch("hog_c0_p1");
		AssetManager.UnloadBatch("cluebook");
		AssetManager.LoadBatch("hog_c0_p1", () => hog++);
		AssetManager.LoadBatch("cluebook", () => cluebook++);
		Player.Wait(0.5f);
		AssetManager.OnProgress -= onProgress;
		// Each callback ran exactly once, and progress peaked at exactly 1.
		Assert.Equal((1, 1, 1f), (hog, cluebook, most));

		// An asset loaded while its batch's request is in flight still completes the batch.
		AssetManager.UnloadBatch("hog_c0_p1");
		AssetManager.LoadBatch("hog_c0_p1", () => hog++);
		// The short wait lets the batch request start before one of its assets is loaded directly.
		Player.Wait(0.01f);
		AssetManager.LoadAsset("hog_bg_c0_p1");
		Player.Wait(0.5f);
		Assert.Equal(2, hog);

		// Two async loads of one uncached asset both get it.
		List<UnityEngine.Object> loaded = new List<UnityEngine.Object>();
		// Unloading first makes both async requests find the asset uncached.
		AssetManager.UnloadAsset("jackStory");
		AssetManager.LoadAssetAsync("jackStory", asset => loaded.Add(asset));
		AssetManager.LoadAssetAsync("jackStory", asset => loaded.Add(asset));
		Player.Wait(0.1f);
		Assert.Equal(2, loaded.Count(asset => asset != null));
		// Unloads everything that was loaded, so later tests in the collection start cold.
		AssetManager.UnloadBatch("hog_c0_p1");
		AssetManager.UnloadBatch("cluebook");
		AssetManager.UnloadAsset("jackStory");
	}

	[Fact]
	public void StringsAfterCommentsAreKept()
	{
		string path = Path.Combine(AppContext.BaseDirectory, "Assets/Resources/xml/strings_with_comments.xml");
		// Comments both before and between entries check that parsing continues past each one.
		File.WriteAllText(path, "<strings><!-- one --><BEFORE_COMMENTS>a</BEFORE_COMMENTS><!-- two --><AFTER_COMMENTS>b</AFTER_COMMENTS></strings>");
		Strings.Parse("xml/strings_with_comments");
		// Deleted before the assert, so a failing test does not leave the file behind.
		File.Delete(path);
		Assert.Equal("b", Strings.Get("AFTER_COMMENTS"));
	}

	[Fact]
	public void ShowSpineAttachmentPutsTheNamedAttachmentOnItsSlot()
	{
		// Builds the skeleton by hand: slot 0 "hat" has two attachments, and slot 1 "coat" has
		// one.
		Spine.SkeletonData data = new Spine.SkeletonData();
		data.Slots.Add(new Spine.SlotData("hat"));
		data.Slots.Add(new Spine.SlotData("coat"));
		data.DefaultSkin = new Spine.Skin();
		data.DefaultSkin.AddAttachment(0, new Spine.Attachment("hatRed"));
		data.DefaultSkin.AddAttachment(0, new Spine.Attachment("hatBlue"));
		data.DefaultSkin.AddAttachment(1, new Spine.Attachment("coatLong"));
		Spine.SkeletonAnimator animator = new GameObject("spine").AddComponent<Spine.SkeletonAnimator>();
		animator.skeletonDataAsset = new Spine.SkeletonDataAsset { skeletonData = data };
		animator.skeleton = new Spine.Skeleton(data);

		animator.ShowSpineAttachment("hatBlue");
		Assert.Equal("hatBlue", animator.skeleton.Slots.Items[0].Attachment.Name);
		// Only the slot that owns the named attachment changes, so the coat slot stays empty.
		Assert.Null(animator.skeleton.Slots.Items[1].Attachment);
		UnityEngine.Object.DestroyImmediate(animator.gameObject);
	}

	private static Hashtable Saved()
	{
		// Reads save.json from the persistent data path as a Hashtable, so tests check what was
		// written to disk.
		return File.ReadAllText(Path.Combine(Application.persistentDataPath, "save.json")).hashtableFromJson();
	}
}
