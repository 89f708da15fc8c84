/*
 * Base recap panel that records page completion and routes the player onward. When no training
 * level is active, OnEnable marks the selected page completed, saves and logs an analytics event,
 * remembering whether the page was newly completed. The done button goes through an optional clue
 * recap, then an optional outro cutscene. LeavePanel finally chooses between the end-game flow,
 * chapter select and page select.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Panel which tells the player "Good Job!" and gives them a star rating
/// </summary>
public class RecapPanel : MonoBehaviour
{
	#region Serialized Vars
    [SerializeField] private Button                          m_doneButton;
	#endregion

	#region Private Vars
	/// <summary>
	/// True only when this showing completed the page for the first time; LeavePanel uses it to
	/// decide on the rating prompt.
	/// </summary>
	private bool m_wasPageUnlocked;
	#endregion

	#region Unity Methods
	protected virtual void Awake()
	{
        m_doneButton.onClick.AddListener( () => { OnDoneButtonClicked(); } );
	}

	protected virtual void OnEnable()
	{
		// Reset on every showing so the result of an earlier recap does not carry over.
		m_wasPageUnlocked = false;

        // -1 marks a story page; training levels skip completion, saving and analytics.
        if (ProgrammingPanel.TutorialLevel == -1)
        {
            if (!ChapterManager.Instance.SelectedPage.Completed)
            {
                m_wasPageUnlocked = true;
            }

            ChapterManager.Instance.SelectedPage.Completed = true;
            GameStateManager.Instance.Save();

            // Label for analytics. Hidden-object pages include the page index, so index 3 gives
            // "Hog 3"; page types not listed leave it empty.
            string pageType = string.Empty;
            switch (ChapterManager.Instance.SelectedPage.Type)
            {
                case ChapterPage.GameType.DressUp:
                    pageType = "Dress Up";
                    break;
                case ChapterPage.GameType.HiddenObject:
                    pageType = "Hog " + ChapterManager.Instance.SelectedPageIndex.ToString();
                    break;
                case ChapterPage.GameType.Programming:
                    pageType = "Programming";
                    break;
            }

            GoogleAnalyticsV4.instance.LogEvent("Chapter " + (ChapterManager.Instance.SelectedChapterIndex + 1), "Page Complete", pageType, 1);
        }
	}
    #endregion

    #region Virtual Methods
	protected virtual void OnDoneButtonClicked()
	{
		// When clues are pending, this panel is removed and the clue recap is given Done to call
		// when it finishes.
		if (CluebookManager.Instance.GetCurrentClues() != null)
		{
			PanelManager.Instance.RemovePanel(gameObject);
			CluebookRecapPanel.Display(Done);
		}
		else
		{
			Done();
		}
	}


	protected virtual void Done()
	{
		// An outro cutscene defers LeavePanel until the cutscene's completion callback runs.
		if (ChapterManager.Instance.SelectedPage.OutroCutscene != string.Empty)
		{
			CutscenePanel.Display(ChapterManager.Instance.SelectedPage.OutroCutscene, delegate() { LeavePanel(); }, true, true, 2, true);
		}
		else
		{
			LeavePanel();
		}
	}
	#endregion

	#region Protected Methods
	protected void LeavePanel()
	{
		// The rating prompt appears only when page index 5 of chapter index 0 has just been
		// completed for the first time, so replaying that page skips it.
		if (m_wasPageUnlocked && ChapterManager.Instance.SelectedChapterIndex == 0 && ChapterManager.Instance.SelectedPageIndex == 5)
		{	
			F84RateOurApp.Show(Strings.Get("TITLE_FULL"), delegate() {
				GameStateManager.Instance.Save();
			} );
		}

        // The last page of the last chapter starts the beaten-game flow, the last page of any
        // other chapter returns to chapter select, and any other page goes to page select.
        if (ChapterManager.Instance.SelectedPageIndex == ChapterManager.Instance.SelectedChapter.NumPages - 1 &&
            ChapterManager.Instance.SelectedChapterIndex == ChapterManager.Instance.GetNumChapters() - 1)
        {
            GameStateManager.Instance.OnBeatGame();
            CutscenePanel.Display("xml/cutscenes/game_complete_story", delegate()
            {
                PanelManager.Instance.RemovePanel(gameObject);
                PanelManager.Instance.AddPanel("NamePlayerPanel");
            }, true, true, 2, true);
        }
        else if (ChapterManager.Instance.SelectedPageIndex == ChapterManager.Instance.SelectedChapter.NumPages - 1)
        {
            PanelManager.Instance.SwitchPanel(gameObject, "ChapterSelectPanel");
        }
        else
        {
            PanelManager.Instance.SwitchPanel(gameObject, "PageSelectPanel");
        }
    }
	#endregion
}
