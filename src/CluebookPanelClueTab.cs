/*
 * Shows the clue images of one cluebook page and pages through chapters. m_chapterIndex and
 * m_pageIndex are positions in the lists CluebookManager returns, mapped to real chapter and page
 * indexes through ChapterIndexes and PageIndexes. m_layoutIndex picks the matching page of
 * CluebookLayout, laid out four per chapter. Each navigation call updates these three values and
 * then UpdateDisplay rebuilds the page, while image names collected on the way are unloaded on
 * disable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class CluebookPanelClueTab : MonoBehaviour {

	[SerializeField]
	private Transform m_clueParent;

	[SerializeField]
	private Button m_nextButton;

	[SerializeField]
	private Button m_previousButton;

	[SerializeField]
	private Material m_undiscoveredMaterial;

	[SerializeField]
	private Text m_pageText;

	[SerializeField]
	private CluebookLayout m_cluebookLayout;

	[SerializeField]
	private CluebookPopupQueue m_popupQueue;

	/// <summary>
	/// Positions, not chapter or page numbers; e.g. chapter position 1 and page position 2 give
	/// layout index 6.
	/// </summary>
	private int m_chapterIndex;
	private int m_pageIndex;
	private int m_layoutIndex;

	private List<string> m_streamedAssets = new List<string>();

	private List<GameObject> m_activatedTextFields = new List<GameObject>();
	
	private List<int> ChapterIndexes {
		get {
			return CluebookManager.Instance.GetChapterIndexes();
		}
	}

	private List<int> PageIndexes {
		get {
			return CluebookManager.Instance.GetPageIndexes(ChapterIndexes[m_chapterIndex]);
		}
	}

	public CluebookChapter Chapter {
		get {
			return CluebookManager.Instance.GetChapterByIndex(ChapterIndexes[m_chapterIndex]);
		}
	}

	public CluebookPage Page {
		get {
			return Chapter.GetPageByIndex(PageIndexes[m_pageIndex]);
		}
	}

	public void GoToChapterIndexAndPageIndex(int chapterIndex, int pageIndex) {
		// The real index becomes a list position; if it is absent the old position stays, and with
		// duplicates the last match wins.
		for(int i = 0, l = ChapterIndexes.Count; i < l; i++) {
			if(ChapterIndexes[i] == chapterIndex) {
				m_chapterIndex = i;
			}
		}

		// Must run after the chapter search, since PageIndexes reads the chapter position just
		// set.
		for(int i = 0, l = PageIndexes.Count; i < l; i++) {
			if(PageIndexes[i] == pageIndex) {
				m_pageIndex = i;
			}
		}

		m_layoutIndex = m_chapterIndex * 4 + m_pageIndex;
		UpdateDisplay();
	}

	private void Awake() {
		m_nextButton.onClick.AddListener(OnNextButtonClicked);
		m_previousButton.onClick.AddListener(OnPreviousButtonClicked);
	}
	
	private void OnEnable() {
		m_streamedAssets = new List<string>();
		UpdateDisplay();
	}

	private void UpdateDisplay() {
		m_clueParent.DestroyAllChildrenImmediate();

		// Label fields live in the layout rather than under m_clueParent, so they are hidden
		// instead of destroyed.
		for(int i = 0, l = m_activatedTextFields.Count; i < l; i++) {
			m_activatedTextFields[i].SetActive(false);
		}
		m_activatedTextFields = new List<GameObject>();

		int numClues = Page.Clues.Count;
		for (int i = 0; i < numClues; i++) {

			Clue clue = Page.Clues[i];

			if(!HiddenObjectDefinition.Definitions.ContainsKey(clue.Id)) {
				Debug.LogError("Clue by ID of " + clue.Id + " could not be found.");
				continue;
			}

			// Clue ids missing from the definitions are logged and skipped; the rest load the
			// "-full" variant of their image.
			string filename = HiddenObjectDefinition.Definitions[clue.Id].Filename + "-full";

			GameImage clueImage = GameImage.CreateImage(filename);
			clueImage.transform.SetParent(m_clueParent);
			clueImage.transform.localScale = Vector3.one;

			//position layout
			Transform clueTransform = null;

			clueTransform = m_cluebookLayout.GetClueTransformFromLayoutPage(m_layoutIndex, clue.Id);
			// Clues without a layout slot sit at the parent's origin with no label; a label shows
			// only once the clue is found.
			if(clueTransform != null) {
				clueImage.transform.position = clueTransform.position;
				clueImage.transform.localScale = clueTransform.localScale;
				clueImage.transform.rotation = clueTransform.rotation;

				//text
				Text clueText = m_cluebookLayout.GetClueTextFromLayoutPage(m_layoutIndex, clue.Id);
				if(clueText != null) {
					clueText.text = clue.Name;
					m_activatedTextFields.Add(clueText.gameObject);

					if(!CluebookManager.Instance.GetFoundClues().Contains(clue)) {
						clueText.gameObject.SetActive(false);
					} else {
						clueText.gameObject.SetActive(true);
					}
				}
			} else {
				clueImage.transform.localPosition = Vector3.zero;
			}

			//create click area
			if(!ChapterManager.Instance.IsChapterUnlockedAtIndex(ChapterIndexes[m_chapterIndex]) || !ChapterManager.Instance.GetChapterAtIndex(ChapterIndexes[m_chapterIndex]).GetPageAtIndex(PageIndexes[m_pageIndex]).Completed) {
				clueImage.Image.material = m_undiscoveredMaterial;
			} else {
				Button button = clueImage.gameObject.AddComponent<Button>();
				button.onClick.AddListener(() => {
					OnClueClicked(clue, clueImage);
				});
			}

			// Each filename is recorded once so OnDisable unloads it once.
			if(m_streamedAssets.IndexOf(filename) == -1) {
				m_streamedAssets.Add(filename);
			}
		}

		m_pageText.text = ChapterManager.Instance.GetChapterAtIndex(ChapterIndexes[m_chapterIndex]).GetPageAtIndex(PageIndexes[m_pageIndex]).Header;
		m_pageText.gameObject.SetActive(ChapterManager.Instance.GetChapterAtIndex(ChapterIndexes[m_chapterIndex]).GetPageAtIndex(PageIndexes[m_pageIndex]).Completed);

		//control enabled state of next <> buttons
		m_nextButton.gameObject.SetActive(m_chapterIndex != ChapterIndexes.Count - 1 || m_pageIndex != PageIndexes.Count - 1);
		m_previousButton.gameObject.SetActive(m_chapterIndex != 0 || m_pageIndex != 0);
	}

	private void OnNextButtonClicked() {
		if(!isActiveAndEnabled) { return; }

		m_pageIndex++;
		// Layout index advances with the page; at the last chapter's end both step back, keeping
		// the position clamped. A new chapter starts at its own layout page, chapter * 4.
		m_layoutIndex++;

		// E.g. at page position 2 of a 3-page chapter that is not the last, next makes it 3, out
		// of range, so it moves to chapter position 1, page 0, layout index 4.
		if(m_pageIndex >= PageIndexes.Count) {
			if(m_chapterIndex == ChapterIndexes.Count - 1) {
				m_pageIndex--;
				m_layoutIndex--;
			} else {
				m_pageIndex = 0;
				m_chapterIndex++;
				m_layoutIndex = m_chapterIndex * 4;
			}
		}

		UpdateDisplay();
	}

	private void OnPreviousButtonClicked() {
		if(!isActiveAndEnabled) { return; }
		
		m_pageIndex--;
		m_layoutIndex--;

		if(m_pageIndex < 0) {
			if(m_chapterIndex == 0) {
				m_pageIndex++;
				m_layoutIndex++;
			} else {
				m_chapterIndex--;
				// PageIndexes now reads the earlier chapter, so with 3 pages there this lands on
				// page 2 with layout index 2.
				m_pageIndex = PageIndexes.Count - 1;
				m_layoutIndex = m_chapterIndex * 4 + m_pageIndex;
			}
		}

		UpdateDisplay();
	}

	private void OnClueClicked(Clue clue, MonoBehaviour monobehaviour) {
		Debug.Log(clue.Id);
		m_popupQueue.ShowClue(clue, monobehaviour);
	}

	private void OnDisable() {
		m_popupQueue.ClearQueue();

		// Assets from every page viewed since enabling are unloaded together, then unused
		// resources are released.
		for(int i = 0, l = m_streamedAssets.Count; i < l; i++) {
			AssetManager.UnloadAsset(m_streamedAssets[i]);
		}
		m_streamedAssets.Clear();
		Resources.UnloadUnusedAssets();
	}
}
