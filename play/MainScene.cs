using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The Main scene and the game's prefabs, as the engine would load them. Each area of the game builds
/// its panels and prefabs in its own Screens file.
/// </summary>
public static partial class MainScene
{
	public static GameObject s_gameStateManager;
	public static GameObject s_audioManager;
	public static GameObject s_tutorialController;

	static partial void RegisterTitlePrefabs();
	static partial void RegisterChapterPrefabs();
	static partial void RegisterDressUpPrefabs();
	static partial void RegisterHiddenObjectPrefabs();
	static partial void RegisterCluebookPrefabs();
	static partial void RegisterProgrammingPrefabs();

	static partial void BuildTitleScreens(Transform canvas);
	static partial void BuildChapterScreens(Transform canvas);
	static partial void BuildDressUpScreens(Transform canvas);
	static partial void BuildHiddenObjectScreens(Transform canvas);
	static partial void BuildCluebookScreens(Transform canvas);
	static partial void BuildProgrammingScreens(Transform canvas);
	static partial void BuildPreloadScreens(Transform canvas, PreloadPanel preload);

	public static void RegisterPrefabs()
	{
		RegisterTitlePrefabs();
		RegisterChapterPrefabs();
		RegisterDressUpPrefabs();
		RegisterHiddenObjectPrefabs();
		RegisterCluebookPrefabs();
		RegisterProgrammingPrefabs();
	}

	/// <summary>
	/// The boot scene: PreloadPanel loads "Main", then shows the logo parade.
	/// </summary>
	public static void BuildPreload()
	{
		GameObject eventSystem = Root("EventSystem", typeof(EventSystem));
		GameObject canvas = Root("PreloadCanvas", typeof(Canvas), typeof(GraphicRaycaster));
		GameObject logoParade = Build.Node("logoParadePanel", canvas.transform);
		Build.Text("logo", logoParade.transform, "Logo Parade");
		logoParade.SetActive(false);

		GameObject panel = Build.Node("PreloadPanel", canvas.transform);
		panel.SetActive(false);
		Build.Image("loadingBar", panel.transform);
		PreloadPanel preload = panel.AddComponent<PreloadPanel>();
		Build.Set(preload, "m_sceneToLoad", "Main");
		Build.Set(preload, "m_logoParadePanel", logoParade);
		Build.Set(preload, "m_eventSystem", eventSystem.GetComponent<EventSystem>());
		Build.Wire(preload);
		BuildPreloadScreens(canvas.transform, preload);

		eventSystem.SetActive(true);
		panel.SetActive(true);
		canvas.SetActive(true);
	}

	/// <summary>
	/// The Main scene: every panel starts inactive under the canvas; the managers wake in order.
	/// </summary>
	public static void BuildMain()
	{
		GameObject camera = Root("Camera", typeof(Camera));
		GameObject eventSystem = Root("EventSystem", typeof(EventSystem));
		s_audioManager = Root("AudioManager", typeof(AudioManager));
		GameObject voManager = Root("VoManager", typeof(VoManager));
		s_gameStateManager = Root("GameStateManager", typeof(GoogleAnalyticsV4), typeof(GoogleAnalyticsProductionKeys), typeof(GameStateManager));
		s_tutorialController = Root("TutorialController", typeof(TutorialController));
		GameObject inputManager = Root("InputManager", typeof(GARVETEC.InputManager));
		GameObject canvas = Root("Canvas", typeof(Canvas), typeof(GraphicRaycaster), typeof(PanelManager));

		BuildTitleScreens(canvas.transform);
		BuildChapterScreens(canvas.transform);
		BuildDressUpScreens(canvas.transform);
		BuildHiddenObjectScreens(canvas.transform);
		BuildCluebookScreens(canvas.transform);
		BuildProgrammingScreens(canvas.transform);

		foreach (GameObject root in new[] { camera, eventSystem, s_audioManager, voManager, s_gameStateManager, s_tutorialController, inputManager, canvas })
		{
			root.SetActive(true);
		}
	}

	/// <summary>
	/// A recap panel with its header, three stars and done button; the caller adds the rest and wires it.
	/// </summary>
	private static T RecapPanel<T>(string name, Transform canvas) where T : RecapPanel
	{
		T recap = Build.Panel<T>(name, canvas);
		Build.Text("goodJobHeader", recap.transform);
		Transform stars = Build.Node("stars", recap.transform).transform;
		for (int i = 0; i < 3; i++)
		{
			Build.Image("star" + (i + 1), stars).gameObject.AddComponent<HiddenObjectRecapStar>();
		}
		Build.Button("doneButton", recap.transform);
		return recap;
	}

	private static GameObject Root(string name, params Type[] components)
	{
		GameObject go = Build.Node(name, null);
		go.SetActive(false);
		foreach (Type type in components)
		{
			go.AddComponent(type);
		}
		return go;
	}
}
