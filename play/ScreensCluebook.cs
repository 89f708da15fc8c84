/*
 * Builds the clue book panel with its three tabs, the clue-book recap and the cutscene panel under
 * the Main canvas, and registers two story dialogue prefabs. BuildCluebookLayout reads
 * xml/cluebook and turns each page's clue list into a child page of anchors. The clues tab, the
 * recap and the hidden-object page's clue book each build their own copy of that layout. Fields
 * that Wire cannot reach, such as siblings or the private tab list, are set with Build.Set before
 * Wire runs, so Wire leaves them alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The clue book (suspects, clues and puppy-training tabs), the clue-book recap, the cutscene panel
/// and the story dialogue prefabs.
/// </summary>
public static partial class MainScene
{
	/// <summary>
	/// Each prefab's Resources path is its own name, so they load as "StoryDialogue" and
	/// "StoryDialogueLeft".
	/// </summary>
	static partial void RegisterCluebookPrefabs()
	{
		StoryDialoguePrefab("StoryDialogue");
		StoryDialoguePrefab("StoryDialogueLeft");
	}

	static partial void BuildCluebookScreens(Transform canvas)
	{
		BuildCluebookPanel(canvas);
		BuildCluebookRecapPanel(canvas);
		BuildCutscenePanel(canvas);
	}

	/// <summary>
	/// Layout pages of clue anchors and name labels from xml/cluebook: page 4 * chapter + page - 1
	/// holds an anchor per clue, named by its id, with its name label (inactive) as first child.
	/// </summary>
	public static CluebookLayout BuildCluebookLayout(Transform parent, string name = "cluebookLayout")
	{
		CluebookLayout layout = Build.Add<CluebookLayout>(name, parent);
		Hashtable data = ((TextAsset)Resources.Load("xml/cluebook")).text.hashtableFromJson();

		// A sorted map walks the pages in ascending index order. A later entry with the same index
		// replaces an earlier one.
		SortedDictionary<int, ArrayList> pages = new SortedDictionary<int, ArrayList>();
		foreach (Hashtable chapter in (ArrayList)data["chapters"])
		{
			foreach (Hashtable page in (ArrayList)chapter["pages"])
			{
				// The formula gives each chapter four page slots. Chapter index 1 with page index
				// 2 gives 4 * 1 + 2 - 1 = 5, and chapter 0 with page 1 gives 0.
				pages[4 * chapter.GetIntValue("index") + page.GetIntValue("index") - 1] = (ArrayList)page["clues"];
			}
		}

		int lastPage = -1;
		foreach (KeyValuePair<int, ArrayList> page in pages)
		{
			// Empty page nodes fill any gap so that child index equals page number. With keys 0
			// and 5, page0 is made first, then page1 to page5, and GetChild(5) returns page5. This
			// needs the layout to start with no children.
			while (lastPage < page.Key)
			{
				lastPage++;
				Build.Node("page" + lastPage, layout.transform);
			}
			Transform pageTransform = layout.transform.GetChild(page.Key);
			for (int i = 0; i < page.Value.Count; i++)
			{
				// Clues spread across the open book, left page to right page.
				Transform anchor = Build.Node(((Hashtable)page.Value[i]).GetStringValue("id"), pageTransform).transform;
				// Each clue is centred in an equal share of 600 units. With three clues, i = 0, 1
				// and 2 give x = -200, 0 and 200.
				anchor.localPosition = new Vector3(-300f + 600f * (i + 0.5f) / page.Value.Count, 40f, 0f);
				Text label = Build.Text("name", anchor);
				label.transform.localPosition = new Vector3(0f, -140f, 0f);
				// The name label sits 140 below its anchor and starts hidden.
				label.gameObject.SetActive(false);
			}
		}
		return layout;
	}

	#region Clue book
	private static void BuildCluebookPanel(Transform canvas)
	{
		CluebookPanel panel = Build.Panel<CluebookPanel>("CluebookPanel", canvas);
		Build.Image("overlay", panel.transform);
		Build.Image("background", panel.transform);
		Transform container = Build.Node("container", panel.transform).transform;

		// The three tab buttons are kept so they can be paired with their tab objects for m_tabs
		// below.
		Transform tabButtons = Build.Node("tabButtons", container).transform;
		Button suspectsTabButton = Build.MenuButton("suspectsTabButton", tabButtons, "CLUEBOOK_TAB_SUSPECTS");
		Button cluesTabButton = Build.MenuButton("cluesTabButton", tabButtons, "CLUEBOOK_TAB_CLUES");
		Button programmingTabButton = Build.MenuButton("programmingTabButton", tabButtons, "CLUEBOOK_TAB_PROGRAMMING");

		// Suspects: name, two pictures, paging arrows and the new-suspect banner.
		CluebookPanelSuspectsTab suspectsTab = Build.Add<CluebookPanelSuspectsTab>("suspectsTab", container);
		Build.Text("suspectNameText", suspectsTab.transform);
		Transform images = Build.Node("suspectImageTransforms", suspectsTab.transform).transform;
		// The two suspect picture anchors stand 250 either side of centre.
		Build.Node("image", images).transform.localPosition = new Vector3(-250f, 0f, 0f);
		Build.Node("image2", images).transform.localPosition = new Vector3(250f, 0f, 0f);
		Build.Button("nextButton", suspectsTab.transform, ">");
		Build.Button("previousButton", suspectsTab.transform, "<");
		GameObject newSuspect = Build.Node("newSuspectContainer", suspectsTab.transform);
		Build.Label("newSuspectText", Build.Node("banner", newSuspect.transform, typeof(Animation)).transform, "CLUEBOOK_NEW_SUSPECT");
		Build.Wire(suspectsTab);

		// Clues: the page's clue pictures over the layout, page header and arrows.
		CluebookPanelClueTab cluesTab = Build.Add<CluebookPanelClueTab>("cluesTab", container);
		Build.Node("clueParent", cluesTab.transform);
		BuildCluebookLayout(cluesTab.transform, "cluebookLayout");
		Build.Text("pageText", cluesTab.transform);
		Build.Button("nextButton", cluesTab.transform, ">");
		Build.Button("previousButton", cluesTab.transform, "<");

		// Puppy training: portrait, rename, the five training levels with their alerts.
		CluebookPanelPuppyTab puppyTab = Build.Add<CluebookPanelPuppyTab>("programmingTab", container);
		// The puppy tab's node is named programmingTab, matching its tab button rather than its
		// type. The rename button calls the tab's handler directly.
		Build.Add<SpineToImage>("puppyPortrait", puppyTab.transform);
		Build.MenuButton("renameButton", puppyTab.transform, "CLUEBOOK_RENAME_PUPPY").onClick.AddListener(puppyTab.OnRenamePuppyButtonClick);
		Transform levels = Build.Node("levelButtons", puppyTab.transform).transform;
		// Training levels are numbered 1 to 5, unlike chapter indices, which start at 0. Level 3
		// gets the alert id puppyTrainingLevelUnlocked.level3.
		for (int level = 1; level <= 5; level++)
		{
			GameObject buttonObject = Build.Node("level" + level, levels, typeof(Image), typeof(Button));
			Build.Text("text", buttonObject.transform);
			Build.Image("lock", buttonObject.transform);
			Build.Set(Build.Add<AlertIcon>("alertIcon", buttonObject.transform), "m_alertId", "puppyTrainingLevelUnlocked.level" + level);
			PuppyProgrammingLevelButton levelButton = buttonObject.AddComponent<PuppyProgrammingLevelButton>();
			Build.Set(levelButton, "m_levelNumber", level);
			// Wire runs after the text, lock and alertIcon children are in place.
			Build.Wire(levelButton);
			buttonObject.GetComponent<Button>().onClick.AddListener(levelButton.OnClick);
		}
		Build.Button("prevButton", puppyTab.transform, "<");
		Build.Button("nextButton", puppyTab.transform, ">");
		Build.Wire(puppyTab);

		Text puppyName = Build.Label("puppyNameText", Build.Node("puppyName", container).transform, "CLUEBOOK_PUPPY_NAME");
		Build.MenuButton("closeButton", container, "CLUEBOOK_CLOSE");
		Build.MenuButton("continueButton", container, "CLUEBOOK_CONTINUE");
		CluebookPopupQueue popupQueue = Build.Add<CluebookPopupQueue>("popupQueue", container);

		// The popup queue is a sibling of the clues tab, not a descendant, so Wire could not find
		// it. It and the material are set directly, and Wire then skips both because they are no
		// longer empty.
		Build.Set(cluesTab, "m_popupQueue", popupQueue);
		Build.Set(cluesTab, "m_undiscoveredMaterial", UndiscoveredMaterial());
		Build.Wire(cluesTab);
		Build.Set(panel, "m_puppyNameText", puppyName);

		// Tabs in the panel's fixed order: suspects, clues, programming.
		Type tabType = typeof(CluebookPanel).GetNestedType("Tab", BindingFlags.NonPublic);
		// Tab is a non-public type nested in CluebookPanel, so the list is made as List<Tab>
		// through reflection. TabButton and TabObject are looked up as public fields, and buttons
		// and tab objects are paired by index.
		IList tabs = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(tabType));
		Button[] buttons = { suspectsTabButton, cluesTabButton, programmingTabButton };
		GameObject[] tabObjects = { suspectsTab.gameObject, cluesTab.gameObject, puppyTab.gameObject };
		for (int i = 0; i < buttons.Length; i++)
		{
			object tab = Activator.CreateInstance(tabType);
			tabType.GetField("TabButton").SetValue(tab, buttons[i]);
			tabType.GetField("TabObject").SetValue(tab, tabObjects[i]);
			tabs.Add(tab);
		}
		// m_tabs is set before Wire, which only fills empty fields.
		Build.Set(panel, "m_tabs", tabs);
		Build.Wire(panel);
	}

	/// <summary>
	/// Clue slots over the book layout, the thumbnails to drag into them, and the popups above.
	/// </summary>
	private static void BuildCluebookRecapPanel(Transform canvas)
	{
		CluebookRecapPanel panel = Build.Panel<CluebookRecapPanel>("CluebookRecapPanel", canvas);
		Build.Image("background", panel.transform);
		BuildCluebookLayout(panel.transform, "cluebookLayout");
		Build.Text("pageText", panel.transform);
		Build.Node("clueSlotParent", panel.transform);
		// The clue thumbnails to drag sit 300 below the slots.
		Build.Node("clueButtonParent", panel.transform).transform.localPosition = new Vector3(0f, -300f, 0f);
		Build.MenuButton("skipButton", panel.transform, "CLUEBOOK_SKIP");
		// The recap's popup queue is its own child here, named clueBookPopupQueue.
		Build.Add<CluebookPopupQueue>("clueBookPopupQueue", panel.transform);
		Build.Set(panel, "m_undiscoveredMaterial", UndiscoveredMaterial());
		Build.Wire(panel);
	}

	private static Material UndiscoveredMaterial()
	{
		// Each call makes a new material named "undiscovered", so the clues tab and the recap do
		// not share one.
		Material material = new Material();
		material.name = "undiscovered";
		return material;
	}
	#endregion

	#region Cutscenes
	/// <summary>
	/// The stage the cutscene builds its scenes under, the dialogue box below it and the skip
	/// button on top.
	/// </summary>
	private static void BuildCutscenePanel(Transform canvas)
	{
		CutscenePanel panel = Build.Panel<CutscenePanel>("CutscenePanel", canvas);
		// The stage that cutscenes build under is sized 1280 by 720.
		Build.Node("stage", panel.transform).GetComponent<RectTransform>().sizeDelta = new Vector2(1280f, 720f);

		StoryDialogueBox dialogueBox = Build.Add<StoryDialogueBox>("dialogueBox", panel.transform);
		// The dialogue box sits 260 below centre, with its icon container 520 to the left and its
		// advance button 560 to the right.
		dialogueBox.transform.localPosition = new Vector3(0f, -260f, 0f);
		Build.Image("boxBackground", dialogueBox.transform);
		Build.Node("iconContainer", dialogueBox.transform).transform.localPosition = new Vector3(-520f, 0f, 0f);
		Build.Text("text", dialogueBox.transform);
		Build.Button("advanceButton", dialogueBox.transform, ">").transform.localPosition = new Vector3(560f, 0f, 0f);
		Build.Wire(dialogueBox);

		// The skip button sits near the top-right corner, at 560, 320.
		Build.MenuButton("skipButton", panel.transform, "CUTSCENE_SKIP").transform.localPosition = new Vector3(560f, 320f, 0f);
		Build.Wire(panel);
	}

	private static void StoryDialoguePrefab(string name)
	{
		// The path and the object name are the same. The speaker text sits 60 above the dialogue
		// text, and Wire runs only after both texts exist.
		GameObject prefab = Build.Prefab(name, name, typeof(Image), typeof(StoryDialogue));
		Build.Text("speakerText", prefab.transform).transform.localPosition = new Vector3(0f, 60f, 0f);
		Build.Text("dialogueText", prefab.transform);
		Build.Wire(prefab.GetComponent<StoryDialogue>());
	}
	#endregion
}
