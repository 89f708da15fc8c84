/*
 * Plays a short camera-flash effect and reports a photo event to analytics. Display adds the panel
 * and logs the event; enabling the panel starts PlayFlash, which scales and fades the flash image
 * in over 0.1 s, fades it out while opening the photo panel with the last screenshot, and removes
 * itself about 0.4 s after starting.
 */
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;
using System.Collections;

/// <summary>
/// A panel that plays a camera NewShotFlash, then enables the PhotoPanel.
/// This should be put in the panels list.
/// </summary>
public class CameraFlashPanel : MonoBehaviour {

	/// <summary>
	/// The main NewShotFlash image.
	/// </summary>
	[SerializeField]
	private Image m_flashImage;

	public static void Display() {
		GameObject panelObj = PanelManager.Instance.GetPanel("CameraFlashPanel");
		PanelManager.Instance.AddPanel(panelObj);

		// The chapter label is one-based, e.g. SelectedChapterIndex 2 gives "Chapter 3"; page
		// types other than the two listed leave the game mode empty.
		string bookSection = "Chapter " + (ChapterManager.Instance.SelectedChapterIndex + 1);
		string gameMode = string.Empty;

		switch(ChapterManager.Instance.SelectedPage.Type) {
			case ChapterPage.GameType.DressUp:
				gameMode = "Dress Up";
				break;
			case ChapterPage.GameType.Programming:
				gameMode = "Programming";
				break;
		}

		// -1 means no tutorial is running; any other level replaces both labels.
		if(ProgrammingPanel.TutorialLevel != -1) {
			bookSection = "Programming Tutorial " + (ProgrammingPanel.TutorialLevel + 1);
			gameMode = "Programming";
		}

		GoogleAnalyticsV4.instance.LogEvent(bookSection, "Photo", gameMode, 1);
	}

	private void OnEnable() {
		StartCoroutine(PlayFlash());
	}

	private IEnumerator PlayFlash() {
		AudioManager.Instance.PlaySfx("ui_camera_shutter_1", 1);

		m_flashImage.transform.ZKlocalScaleTo(Vector3.one, 0.1f)
			.setFrom(Vector3.zero).start();

		m_flashImage.ZKalphaTo(1, 0.1f).setFrom(0).start();

		yield return new WaitForSeconds(0.2f);

		m_flashImage.ZKalphaTo(0, 0.2f).start();

		// The photo panel opens while the flash is still fading out, not after it.
		PhotoPanel.Display(ScreenshotUtils.LastScreenshot);

		yield return new WaitForSeconds(0.2f);

		PanelManager.Instance.RemovePanel(this.gameObject);
	}
}
