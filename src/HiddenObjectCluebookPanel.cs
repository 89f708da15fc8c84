/*
 * Shows one page of the hidden-object cluebook at a time, with next and previous buttons that step
 * through pages and across chapters. Three indices track the position: one into the chapter list,
 * one into that chapter's page list, and one into the layout pages that hold where each clue goes.
 * UpdateDisplay destroys the last page's clue images and labels, then builds the current page's
 * clue images and labels and raises PageChange. OnDisable destroys the clues and unloads every
 * image loaded since the panel was enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HiddenObjectCluebookPanel : MonoBehaviour {
    public delegate void PageChangeHandler(int page);

    /// <summary>
    /// Raised at the end of every UpdateDisplay with the zero-based page number.
    /// </summary>
    public static event PageChangeHandler PageChange;

    [SerializeField] private Transform m_clueParent; 
    [SerializeField] private Button m_nextButton;
    [SerializeField] private Button m_previousButton;
    [SerializeField] private Material m_undiscoveredMaterial;
    [SerializeField] private Text m_pageText;
    [SerializeField] private CluebookLayout m_cluebookLayout;
    [SerializeField] private Button m_optionsButton;

    private int m_chapterIndex;
    private int m_pageIndex;
    /// <summary>
    /// Index into the cluebook layout's pages. It is kept separate from m_pageIndex because it
    /// counts four slots per chapter.
    /// </summary>
    private int m_layoutIndex;

    /// <summary>
    /// Image names loaded while the panel is open, each recorded only once, so OnDisable can unload
    /// each one.
    /// </summary>
    private List<string> m_streamedAssets;
    private List<GameObject> m_activatedTextFields;
    private List<GameObject> m_clues;

    /// <summary>
    /// Clue file names to leave off the page. OnEnable replaces this list with an empty one, so
    /// values assigned before the panel is enabled do not survive. A caller that sets exclusions
    /// later must call UpdateDisplay to apply them.
    /// </summary>
    private List<string> m_cluesToExclude;

    private List<int> ChapterIndexes { get { return CluebookManager.Instance.GetChapterIndexes(); } }
    /// <summary>
    /// m_chapterIndex and m_pageIndex are positions in these lists, not chapter or page numbers.
    /// The lists are fetched fresh from CluebookManager on each read.
    /// </summary>
    private List<int> PageIndexes { get { return CluebookManager.Instance.GetPageIndexes(ChapterIndexes[m_chapterIndex]); } }
    
	public CluebookChapter Chapter { get { return CluebookManager.Instance.GetChapterByIndex(ChapterIndexes[m_chapterIndex]); } }
    public CluebookPage Page { get { return Chapter.GetPageByIndex(PageIndexes[m_pageIndex]); } }

    public List<string> CluesToExclude {
        get { return m_cluesToExclude; }
        set { m_cluesToExclude = value; }
    }

    public Transform ClueParent {
        get { return m_clueParent; }
    }

    private void Awake() {
        m_nextButton.onClick.AddListener(OnNextButtonClicked);
        m_previousButton.onClick.AddListener(OnPreviousButtonClicked);

        m_optionsButton.onClick.AddListener(() => OnOptionsButtonClicked());

        m_clues = new List<GameObject>();
        m_cluesToExclude = new List<string>();
        m_activatedTextFields = new List<GameObject>();
    }

    private void OnEnable() {
        m_streamedAssets = new List<string>();
        m_cluesToExclude = new List<string>();
        m_chapterIndex = 0;
        m_pageIndex = 0;
        m_layoutIndex = 0;
        // Clears leftover children under the clue parent at once, before UpdateDisplay adds the
        // first page's images.
        m_clueParent.DestroyAllChildrenImmediate();
        UpdateDisplay();
    }

    private void OnOptionsButtonClicked()
    {
        HiddenObjectPanel.Instance.Paused = true;
        GameStateManager.Instance.Save();
        PanelManager.Instance.AddPanel("GameOptionsPanel");
    }

    public void UpdateDisplay()
    {   
        // destroy all objects from previous page
        if (m_clues != null && m_clues != null)
	        for (int i = 0; i < m_clues.Count; i++)
	        {
	            GameObject clueObj = m_clues[i];
	            Destroy(clueObj);
	        }

        // clear text for previous page
        for (int i = 0; i < m_activatedTextFields.Count; i++)
        {
            m_activatedTextFields[i].SetActive(false);
        }
        m_activatedTextFields = new List<GameObject>();
        m_clues = new List<GameObject>();

        // display text and positions for this page
        for (int i = 0; i < Page.Clues.Count; i++)
        {
            Clue clue = Page.Clues[i];
            
            // A clue whose definition file name is on the exclusion list gets no image and no
            // label.
            if (m_cluesToExclude.Contains(HiddenObjectDefinition.Definitions[clue.Id].Filename))
            {
                continue;
            }

            // Loads the clue's "-full" image. Its name is recorded below for unloading.
            string imageName = HiddenObjectDefinition.Definitions[clue.Id].Filename + "-full";

            GameImage itemImageComponent = GameImage.CreateImage(imageName);

            m_clues.Add(itemImageComponent.gameObject);

            itemImageComponent.transform.SetParent(m_clueParent);
            itemImageComponent.transform.localScale = Vector3.one;

            Transform itemTransform = null;

            itemTransform = m_cluebookLayout.GetClueTransformFromLayoutPage(m_layoutIndex, clue.Id);

            // With a layout slot, the image copies the slot's world position, scale and rotation,
            // and the slot's label (if any) shows the clue name. Without a slot, the image sits at
            // the parent's origin with no label.
            if (itemTransform != null)
            {
                itemImageComponent.transform.position = itemTransform.position;
                itemImageComponent.transform.localScale = itemTransform.localScale;
                itemImageComponent.transform.rotation = itemTransform.rotation;
                Text clueText = m_cluebookLayout.GetClueTextFromLayoutPage(m_layoutIndex, clue.Id);
                if (clueText != null)
                {
                    clueText.text = clue.Name;
                    clueText.gameObject.SetActive(true);
                    m_activatedTextFields.Add(clueText.gameObject);
                }
            }
            else
            {
                itemImageComponent.transform.localPosition = Vector3.zero;
            }


            // Clues keep their normal look only when the chapter is unlocked and this page is
            // completed in ChapterManager. Otherwise they get the undiscovered material.
            if (! (ChapterManager.Instance.IsChapterUnlockedAtIndex(ChapterIndexes[m_chapterIndex]) &&
                   ChapterManager.Instance.GetChapterAtIndex(ChapterIndexes[m_chapterIndex]).GetPageAtIndex(PageIndexes[m_pageIndex]).Completed))
            {
                itemImageComponent.Image.material = m_undiscoveredMaterial;
            }

            if (m_streamedAssets.IndexOf(imageName) == -1)
            {
                m_streamedAssets.Add(imageName);
            }
        }

        // Assumes four pages per chapter. For example, chapter index 1 and page index 2 give page
        // 4 × 1 + 2 + 1 = 7, and PageChange receives 6.
        int pageNumber = 4 * m_chapterIndex + m_pageIndex + 1;

        m_pageText.text = Strings.Get("CLUEBOOK_PAGE").Replace("%N", pageNumber.ToString());
        // Next is hidden on the last page of the last chapter, and previous on the first page of
        // the first chapter.
        m_nextButton.gameObject.SetActive(!(m_chapterIndex == ChapterIndexes.Count - 1 && m_pageIndex == PageIndexes.Count - 1));
        m_previousButton.gameObject.SetActive(!(m_chapterIndex == 0 && m_pageIndex == 0));

        if(PageChange != null) {
            PageChange(pageNumber-1);
        }
    }

    private void OnNextButtonClicked()
    {
        // Clicks are ignored unless the panel is active and enabled.
        if (!isActiveAndEnabled)
        {
            return;
        }
        ++m_pageIndex;
        // The layout index advances with the page; a new chapter starts at its own layout page,
        // chapter * 4, matching the page number.
        ++m_layoutIndex;

        // Going past the chapter's last page either undoes the step, on the last chapter, or moves
        // to page 0 of the next chapter. For example, leaving chapter 0 on its third page (layout
        // 2) lands on chapter 1 at layout 4.
        if (m_pageIndex >= PageIndexes.Count)
        {
            // At end of last chapter
            if (m_chapterIndex == ChapterIndexes.Count - 1)
            {
                // roll back last change
                --m_pageIndex;
                --m_layoutIndex;
            }
            else
            {
                m_pageIndex = 0;
                ++m_chapterIndex;
                m_layoutIndex = 4 * m_chapterIndex;
            }
        }

        UpdateDisplay();
    }

    private void OnPreviousButtonClicked()
    {
        if (!isActiveAndEnabled)
        {
            return;
        }
        --m_pageIndex;
        --m_layoutIndex;

        // Going before page 0 either undoes the step, in the first chapter, or moves to the
        // previous chapter's last page. Its layout index is rebuilt as 4 × chapter + page, so
        // three pages in chapter 0 give layout 2.
        if (m_pageIndex < 0)
        {
            // At start of first chapter
            if (m_chapterIndex == 0)
            {
                ++m_pageIndex;
                ++m_layoutIndex;
            }
            else
            {
                --m_chapterIndex;
                m_pageIndex = PageIndexes.Count - 1;
                m_layoutIndex = 4 * m_chapterIndex + m_pageIndex;
            }
        }

        UpdateDisplay();
    }

    private void OnDisable()
    {
        // Destroy clue GameObjects and unload streamed assets when the cluebook is closed.
        for (int i = 0; i < m_clues.Count; i++)
        {
            GameObject clue = m_clues[i];
            Destroy(clue);
        }

        var numberOfStreamedAssets = m_streamedAssets.Count;
        for (int i = 0; i < numberOfStreamedAssets; i++)
        {
            // Every name recorded by UpdateDisplay is unloaded before the list is cleared.
            // Resources.UnloadUnusedAssets then frees whatever is no longer referenced.
            AssetManager.UnloadAsset(m_streamedAssets[i]);
        }
        m_streamedAssets.Clear();

        Resources.UnloadUnusedAssets();
    }
}
