/*
 * Checks chapter 1's dress-up page from the title through Harness scripts on fresh or crafted
 * saves, reading the printed panel trees and save.json, then the outfit rules directly in the
 * shared booted game. The job scripts reuse ChapterJobTests' ToPages prefix and its SavedDir save
 * builder. Dress is the rule tests' single step: select a chapter, open DressUpPanel, click a
 * character and a garment, then close it, so each dressing is kept for that chapter. Afterwards
 * the rule tests clear the save data and select chapter index 0, or, in the locale test, restore
 * the thread's culture.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Issue 7 jobs through the start: the dress-up page of chapter 1 and its recap.
/// </summary>
public class DressUpJobTests
{
	/// <summary>
	/// On a fresh save page1 of chapter 1 is the dress-up page; the 1.5 seconds cover the
	/// transition into it.
	/// </summary>
	private const string ToDressUp = ChapterJobTests.ToPages + "click page1\nwait 1.5\n";

	private static string Save(string dir)
	{
		return File.ReadAllText(Path.Combine(dir, "save.json"));
	}

	[Fact]
	public void CharactersAreSelectedByButtonTapAndSwipe()
	{
		// Show order: Nancy at start, Bess after her button, George after tapping him in the
		// line-up, Nancy after a left swipe from George, the options panel, then the Done recap.
		string[] shows = Harness.Shows(Harness.Play(ToDressUp + "show\nclick bessButton\nwait 0.5\nshow\n"
			+ "click mainTransform/George\nshow\nswipe left\nshow\nclick garment3\nclick DressUpPanel/optionsButton\nshow\n"
			+ "click GameOptionsPanel/backButton\nclick DressUpPanel/doneButton\nshow\n"));
		Assert.Contains("selectedCharacterNameText \"Nancy\"", shows[0]);
		Assert.Contains("selectedCharacterNameText \"Bess\"", shows[1]);
		// The selected character is drawn in front, last among the line-up.
		Assert.Contains("mainTransform\n      George [Button]\n      Nancy [Button]\n      Bess [Button]", shows[1]);
		Assert.Contains("selectedCharacterNameText \"George\"", shows[2]);
		Assert.Contains("selectedCharacterNameText \"Nancy\"", shows[3]);
		Assert.Contains("GameOptionsPanel", shows[4]);
		// garment3 was clicked while Nancy was selected, so the recap shows nancyTop01-03.
		Assert.Contains("nancyTop01-03", shows[5]);
	}

	[Fact]
	public void FirstDressUpPageShowsTheTutorialUntilAGarmentOrClose()
	{
		// Closing the tutorial does not mark it seen: after back and reopening page1 it shows
		// again, and choosing garment2 dismisses it too.
		string output = Harness.Play(ToDressUp + "show\nclick closeButton\nshow\nclick DressUpPanel/backButton\nwait 1.5\n"
			+ "click page1\nwait 1.5\nshow\nclick garment2\nshow\n");
		string[] shows = Harness.Shows(output);
		Assert.Contains("tutorial", shows[0]);
		Assert.DoesNotContain("doneButton", shows[0]);
		Assert.DoesNotContain("tutorial", shows[1]);
		Assert.Contains("doneButton", shows[1]);
		Assert.Contains("tutorial", shows[2]);
		Assert.DoesNotContain("tutorial", shows[3]);
		// The output must not report the tutorial voice clip as missing.
		Assert.DoesNotContain("No sound at vo/disguise_tutorial", output);
	}

	[Fact]
	public void TheTutorialIsNotCarriedToTheNextChaptersDressUpPage()
	{
		// All six pages of chapter 1 done opens chapter 2, whose page1 must come without the
		// tutorial.
		string dir = ChapterJobTests.SavedDir("", new[] { true, true, true, true, true, true });
		string show = Harness.Shows(Harness.Play(ToDressUp + "click DressUpPanel/backButton\nwait 1.5\nclick PageSelectPanel/backButton\nwait 1\n"
			+ "click chapter2\nwait 1\nclick page1\nwait 1.5\nshow\n", dir))[0];
		Assert.DoesNotContain("tutorial", show);
		Assert.Contains("doneButton", show);
	}

	[Fact]
	public void BackResetsTheChaptersOutfitsAndSavesIt()
	{
		string dir = Harness.NewDataDir();
		// The garment3 pick is in the save by the end of the run, under chapter 1's key "0".
		Harness.Play(ToDressUp + "click garment3\nclick DressUpPanel/optionsButton\n", dir);
		Assert.Contains("\"0\":\"nancyTop01-03\"", Save(dir));

		// A second run on the same dir backs out of the page, which resets chapter 1's outfit to
		// its default and saves that.
		string[] shows = Harness.Shows(Harness.Play(ToDressUp + "click DressUpPanel/backButton\nwait 1.5\nshow\n", dir));
		Assert.Contains("PageSelectPanel", shows[0]);
		Assert.Contains("\"0\":\"nancyTop01-01_Default\"", Save(dir));
	}

	[Fact]
	public void DoneShowsTheRecapTakesAPhotoAndCompletesThePage()
	{
		// Every garment but Bess's third of chapter 1 was tried before.
		IEnumerable<string> garments = XDocument.Load("Assets/Resources/xml/garment_definitions.xml").Descendants("garment")
			.Select(g => (string)g.Attribute("name")).Where(n => n != "bessTop01-03").Distinct();
		// outfitsTried is one comma-joined string; with every garment but bessTop01-03 in it,
		// dressing Bess in garment3 tries the last one, earning DISGUISE_MASTER. The extra ends in
		// "}," for SavedDir.
		string dir = ChapterJobTests.SavedDir("\"CharacterManager\":{\"NancyHash\":{},\"GeorgeHash\":{},\"BessHash\":{},\"outfitsTried\":\""
			+ string.Join(",", garments) + "\"},");
		string output = Harness.Play(ToDressUp + "click bessButton\nclick garment3\nclick DressUpPanel/doneButton\nshow\n"
			+ "click cameraButton\nwait 1\nshow\nclick PhotoPanel/closeButton\nclick hideDuringSnapshot/doneButton\nwait 1.5\nshow\n", dir);
		string[] shows = Harness.Shows(output);
		// The recap lists each character root with the outfit worn: Nancy and George in chapter 1
		// defaults, Bess in her garment 3.
		Assert.Contains("nancyRoot\n      nancyTop01-01_Default\n    bessRoot\n      bessTop01-03\n    georgeRoot\n      georgeTop01-01_Default", shows[0]);
		Assert.Contains("PhotoPanel", shows[1]);
		Assert.True(File.Exists(Path.Combine(dir, "CameraRoll", "screenshot_1.png")));
		Assert.Contains("page2 [Button]", shows[2]);
		string save = Save(dir);
		// Only page 1 of chapter 1 is marked done, and the camera snapshot earns SNAP_SHOT_ARTIST.
		Assert.Contains("\"pagesCompleted\":[true,false", save);
		Assert.Contains("\"SNAP_SHOT_ARTIST\":1", save);
		Assert.Contains("\"DISGUISE_MASTER\":1", save);
	}
}

/// <summary>
/// Issue 7 rules, in the booted game.
/// </summary>
[Collection("Game")]
public class DressUpRuleTests
{
	private static void Dress(int chapter, string character, string garment)
	{
		ChapterManager.Instance.SelectedChapterIndex = chapter;
		PanelManager.Instance.AddPanel("DressUpPanel");
		Player.Execute("click " + character);
		Player.Execute("click " + garment);
		PanelManager.Instance.RemovePanel("DressUpPanel");
	}

	[Fact]
	public void OutfitsAreKeptPerChapterAndSaved()
	{
		// Starts from cleared save data so every character wears its defaults.
		GameStateManager.Instance.ClearSaveData();
		Character bess = CharacterManager.Instance.Characters[Character.CharacterName.Bess];
		Dress(1, "bessButton", "garment2");
		Dress(2, "bessButton", "garment4");
		// Garment N in chapter index c gives bessTop0(c+1)-0N: garment2 in chapter index 1 is
		// bessTop02-02, and chapter index 0, never dressed, keeps bessTop01-01_Default.
		Assert.Equal("bessTop01-01_Default", bess.GetOutfitName(0));
		Assert.Equal("bessTop02-02", bess.GetOutfitName(1));
		Assert.Equal("bessTop03-04", bess.GetOutfitName(2));

		// The garment button of the outfit is marked; the selected character's button too.
		ChapterManager.Instance.SelectedChapterIndex = 1;
		PanelManager.Instance.AddPanel("DressUpPanel");
		Player.Execute("click bessButton");
		// Garment and character buttons show their state by sprite name, selected or unselected.
		Assert.Equal("selected", GameObject.Find("garment2").GetComponent<Image>().sprite.name);
		Assert.Equal("unselected", GameObject.Find("garment1").GetComponent<Image>().sprite.name);
		Assert.Equal("selected", GameObject.Find("bessButton").GetComponent<Image>().sprite.name);
		Assert.Equal("unselected", GameObject.Find("nancyButton").GetComponent<Image>().sprite.name);
		PanelManager.Instance.RemovePanel("DressUpPanel");

		GameStateManager.Instance.Save();
		// Reads the written save back and takes its character section by
		// CharacterManager.HashTableKey, then resets Bess so only that data can restore her
		// outfits.
		Hashtable saved = (Hashtable)File.ReadAllText(Path.Combine(Application.persistentDataPath, "save.json")).hashtableFromJson()[CharacterManager.HashTableKey];
		bess.ResetAllOutfits();
		CharacterManager.Instance.ReadFromHashtable(saved);
		Assert.Equal("bessTop02-02", bess.GetOutfitName(1));
		Assert.Equal("bessTop03-04", bess.GetOutfitName(2));

		GameStateManager.Instance.ClearSaveData();
		ChapterManager.Instance.SelectedChapterIndex = 0;
	}

	[Fact]
	public void GarmentOffsetsReadWithADecimalPointInAnyLocale()
	{
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		// A clone of the invariant culture with comma decimals and dot grouping: read under it,
		// "1.5" would parse as 15, the dot taken as a group separator.
		System.Globalization.CultureInfo comma = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
		comma.NumberFormat.NumberDecimalSeparator = ",";
		comma.NumberFormat.NumberGroupSeparator = ".";
		System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
		xml.LoadXml("<garment name=\"g\" image=\"g\" category=\"Top\" xOffset=\"1.5\" yOffset=\"-2.25\"/>");
		System.Globalization.CultureInfo.CurrentCulture = comma;
		try
		{
			// GetFromXmlNode is private and static, so it is reached through reflection with a
			// null instance.
			GarmentDefinition garment = (GarmentDefinition)typeof(GarmentDefinition).GetMethod("GetFromXmlNode",
				System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { xml.DocumentElement });
			Assert.Equal((1.5f, -2.25f), (garment.ImageXOffset, garment.ImageYOffset));
		}
		finally
		{
			// CurrentCulture belongs to the running thread, so it is set back even when the assert
			// fails.
			System.Globalization.CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void EveryGarmentTriedLeavesNoneUntried()
	{
		GameStateManager.Instance.ClearSaveData();
		// A cleared save leaves 57 garments untried.
		Assert.Equal(57, CharacterManager.Instance.GetUntriedOutfits().Count);
		// 6 chapters × 3 characters × garments 2 to 4 makes 54 dressings, after which nothing may
		// be untried.
		for (int chapter = 0; chapter < 6; chapter++)
		{
			foreach (string character in new[] { "nancyButton", "bessButton", "georgeButton" })
			{
				for (int garment = 2; garment <= 4; garment++)
				{
					Dress(chapter, character, "garment" + garment);
				}
			}
		}
		Assert.Empty(CharacterManager.Instance.GetUntriedOutfits());
		GameStateManager.Instance.ClearSaveData();
		ChapterManager.Instance.SelectedChapterIndex = 0;
	}
}
