/*
 * Registers the particle, hidden-object and tutorial-finger prefabs, then builds the hidden-object
 * panel and its recap panel. The hidden-object panel holds a click catcher, eight thumbnails, an
 * in-page clue book and the first-page tutorial. The panel loads the prefabs through Resources,
 * which works because Program.Boot calls RegisterPrefabs before it registers the Main scene. It
 * also hands the finger prefab to the TutorialController that BuildMain has already created.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The hidden-object page with its first-page tutorial, its recap, and the prefabs it places.
/// </summary>
public static partial class MainScene
{
	/// <summary>
	/// Stands in for the prefab's pointer-down and pointer-up triggers on the missed-click catcher.
	/// </summary>
	private class HiddenObjectClickCatcher : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		/// <summary>
		/// Both events are created with the component, so listeners can be added right after
		/// AddComponent.
		/// </summary>
		public UnityEvent m_down = new UnityEvent();
		public UnityEvent m_up = new UnityEvent();

		/// <summary>
		/// The pointer data is dropped, and the listeners take no arguments.
		/// </summary>
		public void OnPointerDown(PointerEventData eventData) { m_down.Invoke(); }
		public void OnPointerUp(PointerEventData eventData) { m_up.Invoke(); }
	}

	static partial void RegisterHiddenObjectPrefabs()
	{
		Build.Prefab("prefabs/particles/HintParticles", "HintParticles", typeof(ParticleSystem));
		Build.Prefab("prefabs/particles/FoundObjectBurst", "FoundObjectBurst", typeof(ParticleSystem), typeof(DestroyParticleOnComplete));

		// The hidden object's own Button forwards clicks to HiddenObject.OnClicked, and the script
		// gets that Button through m_button.
		GameObject hiddenObject = Build.Prefab("HiddenObject", "HiddenObject", typeof(Button), typeof(HiddenObject), typeof(HiddenObjectDiscoverEffect));
		HiddenObject script = hiddenObject.GetComponent<HiddenObject>();
		Build.Set(script, "m_button", hiddenObject.GetComponent<Button>());
		hiddenObject.GetComponent<Button>().onClick.AddListener(script.OnClicked);

		GameObject finger = Build.Prefab("prefabs/TutorialFinger", "TutorialFinger", typeof(Image), typeof(TutorialFinger));
		Build.Image("glow", finger.transform);
		Build.Wire(finger.GetComponent<TutorialFinger>());
	}

	static partial void BuildHiddenObjectScreens(Transform canvas)
	{
		// The panel is created inactive under the canvas and then sized to the screen as it is at
		// build time.
		HiddenObjectPanel panel = Build.Panel<HiddenObjectPanel>("HiddenObjectPanel", canvas);
		((RectTransform)panel.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
		RectTransform main = Build.Node("mainTransform", panel.transform, typeof(Image)).GetComponent<RectTransform>();
		// The 4096-square catcher under mainTransform forwards pointer down and up on it to the
		// panel's missed-click handlers.
		HiddenObjectClickCatcher catcher = Build.Node("missedClickCatcher", main, typeof(Image)).AddComponent<HiddenObjectClickCatcher>();
		((RectTransform)catcher.transform).sizeDelta = new Vector2(4096f, 4096f);
		catcher.m_down.AddListener(panel.OnMissedClickCatcherMouseDown);
		catcher.m_up.AddListener(panel.OnMissedClickCatcherMouseUp);

		Transform thumbnails = Build.Node("thumbnails", panel.transform).transform;
		// One silhouette material is shared by all eight thumbnails.
		Material silhouette = new Material { name = "Silhouette" };
		for (int i = 0; i < 8; i++)
		{
			HiddenObjectThumbnail thumbnail = Build.Add<HiddenObjectThumbnail>("thumbnail" + (i + 1), thumbnails);
			Build.Image("imageBackground", thumbnail.transform);
			Build.Node("wordsBackground", thumbnail.transform);
			Build.Text("label", thumbnail.transform);
			// The found marker starts hidden.
			Build.Image("foundGameObject", thumbnail.transform).gameObject.SetActive(false);
			Build.Set(thumbnail, "m_silhouetteMaterial", silhouette);
			Build.Wire(thumbnail);
		}

		// These three buttons have no label.
		foreach (string name in new[] { "optionsButton", "hintButton", "clueBookButton" })
		{
			Build.Button(name, panel.transform);
		}
		Build.Add<HiddenObjectCluePopupQueue>("cluePopupQueue", panel.transform);
		Build.Add<Canvas>("defaultFrontCanvas", panel.transform);
		Build.Node("popupTransform", panel.transform);
		Build.Set(panel, "m_foundObjectBurstPrefab", Resources.Load("prefabs/particles/FoundObjectBurst"));
		// s_tutorialController is set in BuildMain before the screen builders run, so it exists
		// here.
		Build.Set(s_tutorialController.GetComponent<TutorialController>(), "m_tutorialFingerPrefab", Resources.Load("prefabs/TutorialFinger"));

		HiddenObjectCluebookPanel cluebook = Build.Add<HiddenObjectCluebookPanel>("cluebook", panel.transform);
		// The clue book starts hidden inside the panel.
		cluebook.gameObject.SetActive(false);
		Build.Node("clueParent", cluebook.transform);
		Build.Button("nextButton", cluebook.transform);
		Build.Button("previousButton", cluebook.transform);
		Build.Button("optionsButton", cluebook.transform);
		Build.Text("pageText", cluebook.transform);
		Build.Set(cluebook, "m_undiscoveredMaterial", new Material { name = "Undiscovered" });
		// The layout is set before Wire, so Wire leaves the field as it is.
		Build.Set(cluebook, "m_cluebookLayout", BuildCluebookLayout(cluebook.transform));
		Build.Wire(cluebook);

		FirstTutorial tutorial = Build.Add<FirstTutorial>("firstTutorial", panel.transform);
		Build.Set(tutorial, "m_hiddenObjectPanel", panel);
		ActionTimeline timeline = tutorial.gameObject.AddComponent<ActionTimeline>();
		// The finger takes 2 s to reach the first object before it may be clicked.
		Build.Set(timeline, "m_events", new List<ActionTimeline.TimedEvent> {
			TutorialEvent(0f, tutorial.TutorialStart),
			TutorialEvent(1.5f, tutorial.MoveFingerToFirstObject),
			TutorialEvent(3.5f, tutorial.WaitForUserClick) });
		// The panel is wired last, after the clue book and the tutorial are in place.
		Build.Wire(panel);

		// RecapPanel supplies the header, star1 to star3 and doneButton. foundObjectsRoot is added
		// before wiring.
		HiddenObjectRecapPanel recap = RecapPanel<HiddenObjectRecapPanel>("HiddenObjectRecapPanel", canvas);
		Build.Node("foundObjectsRoot", recap.transform);
		Build.Wire(recap);
	}

	private static ActionTimeline.TimedEvent TutorialEvent(float time, UnityAction action)
	{
		ActionTimeline.TimedEvent timedEvent = new ActionTimeline.TimedEvent();
		timedEvent.m_time = time;
		timedEvent.m_event.AddListener(action);
		return timedEvent;
	}
}
