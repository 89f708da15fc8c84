/*
 * Builds the dress-up panel and its recap under the Main canvas: three character slots, a button
 * per character and four garment buttons. Each selection button gets its button, image and two
 * sprites through DressUpSelection before the panel is wired. The recap holds one root per
 * character and separates what hides from what shows during a snapshot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The dress-up page and its recap.
/// </summary>
public static partial class MainScene
{
	static partial void BuildDressUpScreens(Transform canvas)
	{
		DressUpPanel dressUp = Build.Panel<DressUpPanel>("DressUpPanel", canvas);
		// The character list is set directly in the order Nancy, Bess, George, the same order the
		// character buttons are made in below.
		Build.Set(dressUp, "m_characters", new List<Character.CharacterName> { Character.CharacterName.Nancy, Character.CharacterName.Bess, Character.CharacterName.George });
		Build.Node("mainTransform", dressUp.transform);
		Transform references = Build.Node("characterReferenceTransforms", dressUp.transform).transform;
		// Slot 0 holds the selected character in front; the others stand smaller at either side.
		DressUpSlot("front", references, new Vector3(0f, 0f, 0f), 1f);
		// The side slots stand 300 to either side, 50 higher, at 0.7 of full size.
		DressUpSlot("right", references, new Vector3(300f, 50f, 0f), 0.7f);
		DressUpSlot("left", references, new Vector3(-300f, 50f, 0f), 0.7f);
		Build.Text("selectedCharacterNameText", dressUp.transform);
		Transform characterButtons = Build.Node("characterButtons", dressUp.transform).transform;
		foreach (Character.CharacterName name in new[] { Character.CharacterName.Nancy, Character.CharacterName.Bess, Character.CharacterName.George })
		{
			// Names come from the enum: Bess gives the node bessButton and the string id
			// CHARACTER_NAME_BESS.
			Button button = Build.MenuButton(name.ToString().ToLower() + "Button", characterButtons, "CHARACTER_NAME_" + name.ToString().ToUpper());
			DressUpCharacterButton characterButton = button.gameObject.AddComponent<DressUpCharacterButton>();
			Build.Set(characterButton, "m_characterName", name);
			DressUpSelection(characterButton, button);
		}
		Transform garmentButtons = Build.Node("garmentButtons", dressUp.transform).transform;
		// There are four garment buttons labelled "1" to "4". m_index is zero-based, so garment1
		// gets 0.
		for (int i = 0; i < 4; i++)
		{
			Button button = Build.Button("garment" + (i + 1), garmentButtons, (i + 1).ToString());
			GarmentButton garmentButton = button.gameObject.AddComponent<GarmentButton>();
			Build.Set(garmentButton, "m_index", i);
			DressUpSelection(garmentButton, button);
		}
		Build.MenuButton("optionsButton", dressUp.transform, "MENU_OPTIONS");
		Build.MenuButton("backButton", dressUp.transform, "MENU_BACK");
		Build.MenuButton("doneButton", dressUp.transform, "MENU_DONE");
		GameObject tutorial = Build.Node("tutorial", dressUp.transform);
		Build.Label("text", tutorial.transform, "DRESS_UP_TUTORIAL");
		// The tutorial's close button calls HideTutorial on the panel directly.
		Build.MenuButton("closeButton", tutorial.transform, "MENU_CLOSE").onClick.AddListener(dressUp.HideTutorial);
		// Wire runs last, once every child of the panel exists.
		Build.Wire(dressUp);

		DressUpRecapPanel recap = Build.Panel<DressUpRecapPanel>("DressUpRecapPanel", canvas);
		foreach (string name in new[] { "nancyRoot", "bessRoot", "georgeRoot" })
		{
			Build.Node(name, recap.transform);
		}
		// The four buttons below share the hideDuringSnapshot node, and the showDuringSnapshot
		// label sits beside it.
		Transform hide = Build.Node("hideDuringSnapshot", recap.transform).transform;
		Build.MenuButton("optionsButton", hide, "MENU_OPTIONS");
		Build.MenuButton("backButton", hide, "MENU_BACK");
		Build.MenuButton("cameraButton", hide, "MENU_PHOTO");
		Build.MenuButton("doneButton", hide, "MENU_DONE");
		Build.Label("showDuringSnapshot", recap.transform, "DRESS_UP_SNAPSHOT");
		Build.Wire(recap);
	}

	private static void DressUpSlot(string name, Transform parent, Vector3 position, float scale)
	{
		Transform slot = Build.Node(name, parent).transform;
		slot.localPosition = position;
		// Scale is uniform, so 0.7 gives 0.7 on every axis.
		slot.localScale = Vector3.one * scale;
	}

	/// <summary>
	/// The button's own Image shows a "selected" or "unselected" sprite.
	/// </summary>
	private static void DressUpSelection(Component selectable, Button button)
	{
		Build.Set(selectable, "m_button", button);
		Build.Set(selectable, "m_image", button.GetComponent<Image>());
		// Each call makes its own 1-by-1 sprites named selected and unselected, so no two buttons
		// share a sprite.
		Build.Set(selectable, "m_selectedSprite", Build.Sprite("selected", 1, 1));
		Build.Set(selectable, "m_unselectedSprite", Build.Sprite("unselected", 1, 1));
	}
}
