/*
 * Shows the three characters in the outfits picked for the current chapter once the dress-up game
 * is finished, and lets the player take a snapshot, go back, open options or finish. OnEnable
 * builds one image object per character under its root, and OnDisable destroys them, so each
 * showing starts from fresh objects. The snapshot path swaps two UI groups, captures after the
 * frame is drawn, saves to the camera roll and swaps them back. Done marks the page complete and
 * saves before the transition, then plays the page's outro cutscene if it has one and leaves the
 * panel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using GARVETEC;

public class DressUpRecapPanel : RecapPanel {

	[SerializeField] private Button m_optionsButton;
	[SerializeField] private Button m_backButton;
	[SerializeField] private Button m_cameraButton;

	[SerializeField] private Transform m_nancyRoot;
	[SerializeField] private Transform m_bessRoot;
	[SerializeField] private Transform m_georgeRoot;

	[SerializeField] private GameObject m_hideDuringSnapshot;
	[SerializeField] private GameObject m_showDuringSnapshot;

	protected override void Awake() {
		base.Awake();

		m_backButton.onClick.AddListener(OnBackButtonClicked);
		m_optionsButton.onClick.AddListener(OnOptionsButtonClicked);
		m_cameraButton.onClick.AddListener(OnCameraButtonClicked);
	}

	protected override void OnEnable() {
		// Each call reads that character's current chapter outfit, so a change made on the
		// dress-up panel shows here the next time this panel is enabled.
		InstantiateCharacter(m_nancyRoot, Character.CharacterName.Nancy);
		InstantiateCharacter(m_bessRoot, Character.CharacterName.Bess);
		InstantiateCharacter(m_georgeRoot, Character.CharacterName.George);

		// Puts the snapshot groups back to their normal state in case the panel was left while
		// they were swapped.
		m_hideDuringSnapshot.SetActive(true);
		m_showDuringSnapshot.SetActive(false);

		GoogleAnalyticsV4.instance.LogScreen("Dress Up Recap Screen");
	}

	private void OnDisable() {
		m_nancyRoot.DestroyAllChildren();
		m_bessRoot.DestroyAllChildren();
		m_georgeRoot.DestroyAllChildren();
	}

	protected override void Done() {
		// The page is marked complete and saved before the transition starts, so the progress is
		// stored even if the cutscene is never finished.
		ChapterManager.Instance.SelectedPage.Completed = true;
		GameStateManager.Instance.Save();
		VoManager.Instance.StopAllVo();

		TransitionPanel.DoTransition(delegate() {
			// When the page has an outro cutscene, the panel is left only from the cutscene's
			// completion callback. Otherwise it is left at once, inside the transition.
			if (ChapterManager.Instance.SelectedPage.OutroCutscene != string.Empty) {
				CutscenePanel.Display(ChapterManager.Instance.SelectedPage.OutroCutscene, delegate() {
					LeavePanel();
				}, true, true, 2f, true);
			} else {
				LeavePanel();
			}
		});
	}

	private void OnCameraButtonClicked() {
		// Hides the normal UI and shows the snapshot-only UI for the capture. SaveToCameraRoll
		// restores both at its end.
		m_hideDuringSnapshot.SetActive(false);
		m_showDuringSnapshot.SetActive(true);
		StartCoroutine( SaveToCameraRoll() );
	}

	private void OnBackButtonClicked() {
		PanelManager.Instance.SwitchPanel(gameObject, "DressUpPanel");
	}

	private void OnOptionsButtonClicked() {
		PanelManager.Instance.AddPanel("GameOptionsPanel");
	}

	/// <summary>
	/// The screenshot is taken at the end of a frame so the swapped UI is already drawn. A second
	/// end-of-frame wait comes before the flash, so the flash panel does not appear in the image.
	/// </summary>
	private IEnumerator SaveToCameraRoll() {
		// Wait for end of paint so we have the UI on screen when we capture it.
		yield return new WaitForEndOfFrame();

		ScreenshotUtils.CaptureScreenshot( "screenshot.png" );

		yield return new WaitForEndOfFrame();

		CameraFlashPanel.Display();

		// Each snapshot adds 1 to this charm's value.
		CharmManager.Instance.IncrementCharmValue( "SNAP_SHOT_ARTIST", 1.0f );

		// The file name given to CaptureScreenshot is read back from the persistent data path, so
		// the two names must stay in step.
		F84SaveToCameraRoll.SavePNGToCameraRoll( Application.persistentDataPath + "/screenshot.png" );

		m_hideDuringSnapshot.SetActive(true);
		m_showDuringSnapshot.SetActive(false);
	}

	/// <summary>
	/// Looks up the outfit name, then that garment's image name, and loads that texture into a new
	/// object named after the outfit. The object is parented under the given root with zero local
	/// position and unit scale, so it takes the root's placement.
	/// </summary>
	private GameObject InstantiateCharacter(Transform parent, Character.CharacterName characterName) {
		string outfitName = CharacterManager.Instance.Characters[characterName].CurrentChapterOutfitName;
		string imageName = GarmentDefinition.GarmentDefinitions[outfitName].ImageName;

		GameObject characterObject = new GameObject(outfitName);
		GameImage characterImage = characterObject.AddComponent<GameImage>();
		characterImage.LoadTexture(imageName);

		characterObject.transform.parent = parent;
		characterObject.transform.localPosition = Vector3.zero;
		characterObject.transform.localScale = Vector3.one;

		return characterObject;
	}
}
