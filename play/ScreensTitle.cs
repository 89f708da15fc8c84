/*
 * Builds the title-side screens and the shared panels on the given canvas. Each is a named node
 * with named children, label ids and serialized field values, and each panel component is then
 * handed to Build.Wire. The two options panels come from the OptionsPanel helper and differ only
 * in their first button. The charms list is made from whatever keys CharmManager holds when this
 * runs, and the transition panel is built last and given the canvas's raycaster.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The title, its options, charms, age gate and e-mail screens, and the shared loading,
/// transition, popup, camera-flash and photo panels.
/// </summary>
public static partial class MainScene
{
	static partial void BuildTitleScreens(Transform canvas)
	{
		TitlePanel title = Build.Panel<TitlePanel>("TitlePanel", canvas);
		Build.Label("title", title.transform, "TITLE_FULL");
		Build.MenuButton("playButton", title.transform, "MENU_PLAY");
		Build.MenuButton("charmsButton", title.transform, "MENU_CHARMS");
		Build.MenuButton("optionsButton", title.transform, "MENU_OPTIONS");
		Build.Wire(title);

		// The title's options offer clearing save data where the in-game options offer exit; the
		// other buttons are the same.
		OptionsPanel<TitleOptionsPanel>("TitleOptionsPanel", canvas, "clearSaveDataButton", "MENU_CLEAR_SAVE_DATA");
		OptionsPanel<GameOptionsPanel>("GameOptionsPanel", canvas, "exitButton", "MENU_EXIT");

		ClearSaveDataPanel clear = Build.Panel<ClearSaveDataPanel>("ClearSaveDataPanel", canvas);
		Build.Label("prompt", clear.transform, "MENU_CLEAR_SAVE_DATA_PROMPT");
		Build.MenuButton("yesButton", clear.transform, "MENU_YES");
		Build.MenuButton("noButton", clear.transform, "MENU_NO");
		Build.Wire(clear);

		AgeGatePanel ageGate = Build.Panel<AgeGatePanel>("AgeGatePanel", canvas);
		Build.Label("header", ageGate.transform, "AGE_GATE_HEADER");
		Build.Label("prompt", ageGate.transform, "AGE_GATE_PROMPT");
		Build.Text("numbersToEnterText", ageGate.transform);
		Transform entries = Build.Node("enteredNumbersText", ageGate.transform).transform;
		// There are three entry slots, named entry1 to entry3 and counted from 1.
		for (int i = 0; i < 3; i++)
		{
			Build.Text("entry" + (i + 1), entries);
		}
		Transform numbers = Build.Node("numberButtons", ageGate.transform).transform;
		// There are ten digit buttons, number0 to number9, each labelled with its own digit.
		for (int i = 0; i < 10; i++)
		{
			Build.Button("number" + i, numbers, i.ToString());
		}
		Build.MenuButton("backspaceButton", ageGate.transform, "AGE_GATE_BACKSPACE");
		Build.MenuButton("cancelButton", ageGate.transform, "MENU_CANCEL");
		// Plain entry text is dark grey, and m_successTextColor is green.
		Build.Set(ageGate, "m_textColor", new Color(0.2f, 0.2f, 0.2f, 1f));
		Build.Set(ageGate, "m_successTextColor", new Color(0.1f, 0.7f, 0.2f, 1f));
		Build.Wire(ageGate);

		EmailPanel email = Build.Panel<EmailPanel>("EmailPanel", canvas);
		// The submit, progress and complete containers all sit under containerTransform, so moving
		// it moves all three together.
		Transform container = Build.Node("containerTransform", email.transform).transform;
		Build.Label("header", container, "MENU_EMAIL_HEADER");
		Transform submit = Build.Node("submitContainer", container).transform;
		Build.Label("prompt", submit, "MENU_EMAIL_PROMPT");
		Build.Input("inputField", submit);
		Build.MenuButton("submitButton", submit, "MENU_SUBMIT");
		Build.MenuButton("cancelButton", submit, "MENU_CANCEL");
		Transform progress = Build.Node("progressContainer", container).transform;
		Build.Label("sending", progress, "MENU_EMAIL_SENDING");
		Transform complete = Build.Node("completeContainer", container).transform;
		Build.Text("completeText", complete);
		Build.MenuButton("completeCancelButton", complete, "MENU_CLOSE");
		// The input position is set to a y of 200.
		Build.Set(email, "m_containerInputPos", new Vector3(0f, 200f, 0f));
		Build.Wire(email);

		CharmsPanel charms = Build.Panel<CharmsPanel>("CharmsPanel", canvas);
		Build.Label("header", charms.transform, "CHARMS_HEADER");
		Transform charmList = Build.Node("charms", charms.transform).transform;
		// Reading Instance creates the CharmManager if needed, and its constructor seeds every
		// listed charm id at 0. That gives one label per id, with string id CHARM_ plus the id,
		// such as CHARM_LOOP. Ids added to the dictionary after this runs get no label.
		foreach (string charmId in CharmManager.Instance.Charms.Keys)
		{
			Build.Node("earned", Build.Label(charmId, charmList, "CHARM_" + charmId).transform);
		}
		Build.Node("popup", charms.transform);
		Build.MenuButton("backButton", charms.transform, "MENU_BACK");
		Build.Wire(charms);

		GameObject loading = Build.Panel("LoadingPanel", canvas);
		// The loading panel has no panel component of its own, so nothing of it is passed to Wire.
		GameObject spinner = Build.Node("spinner", loading.transform, typeof(Image), typeof(RotateTransform));
		Build.Set(spinner.GetComponent<RotateTransform>(), "m_speed", new Vector3(0f, 0f, -180f));
		Build.Label("text", loading.transform, "MENU_LOADING");

		PopupPanel popup = Build.Panel<PopupPanel>("PopupPanel", canvas);
		Build.Text("headerText", popup.transform);
		Build.Text("bodyText", popup.transform);
		Build.Text("yesText", Build.Button("yesButton", popup.transform).transform);
		Build.Text("noText", Build.Button("noButton", popup.transform).transform);
		Build.Wire(popup);

		CameraFlashPanel flash = Build.Panel<CameraFlashPanel>("CameraFlashPanel", canvas);
		Build.Image("flashImage", flash.transform);
		Build.Wire(flash);

		PhotoPanel photo = Build.Panel<PhotoPanel>("PhotoPanel", canvas);
		Build.Add<RawImage>("photo", photo.transform);
		Build.MenuButton("closeButton", photo.transform, "MENU_CLOSE");
		Build.Wire(photo);

		// Built last, so it sits above the panels; it blocks the canvas's clicks while it runs.
		TransitionPanel transition = Build.Panel<TransitionPanel>("TransitionPanel", canvas);
		// The fade image starts black with alpha 0, fully transparent.
		Build.Image("transitionFadeImage", transition.transform).color = new Color(0f, 0f, 0f, 0f);
		Build.Node("transitionTransform", transition.transform);
		// GetComponent returns null when the canvas has no GraphicRaycaster, and in that case the
		// list holds a null entry.
		Build.Set(transition, "m_raycasters", new List<GraphicRaycaster> { canvas.GetComponent<GraphicRaycaster>() });
		Build.Wire(transition);
	}

	/// <summary>
	/// Back, music and sound, plus the panel's own first button, e-mail and charms.
	/// </summary>
	private static void OptionsPanel<T>(string name, Transform canvas, string firstButton, string firstLabelId) where T : SoundOptionsPanel
	{
		// The header reuses MENU_OPTIONS for both variants; only firstButton and firstLabelId
		// change between them.
		T panel = Build.Panel<T>(name, canvas);
		Build.Label("header", panel.transform, "MENU_OPTIONS");
		Build.Button("musicButton", panel.transform, "");
		Build.Button("soundButton", panel.transform, "");
		Build.MenuButton(firstButton, panel.transform, firstLabelId);
		Build.MenuButton("emailButton", panel.transform, "MENU_EMAIL");
		Build.MenuButton("charmsButton", panel.transform, "MENU_CHARMS");
		Build.MenuButton("backButton", panel.transform, "MENU_BACK");
		Build.Wire(panel);
	}
}
