using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// The pages of the selected chapter. A page is playable when it is the first one or the page
/// before it is completed; choosing one opens its game screen behind a transition.
/// </summary>
public class PageSelectPanel : MonoBehaviour
{
	#region Serialized Vars
	[SerializeField] private Button			m_backButton;
	[SerializeField] private Text			m_chapterText;
	[SerializeField] private List<Button>	m_pageButtons;
	#endregion

	#region Private Vars
	private static PageSelectPanel s_instance;
	#endregion

	#region Properties
	public static PageSelectPanel Instance
	{
		get { return s_instance; }
	}
	#endregion

	#region Unity Methods
	private void Awake()
	{
		s_instance = this;

		m_backButton.onClick.AddListener( delegate() { OnBackButtonClicked(); } );

		for (int i = 0; i < m_pageButtons.Count; i++)
		{
			int pageIndex = i;
			m_pageButtons[i].onClick.AddListener( delegate() { OnPageButtonClicked(pageIndex); } );
		}
	}

	private void OnEnable()
	{
		Chapter chapter = ChapterManager.Instance.SelectedChapter;

		m_chapterText.text = Strings.Get("CHAPTER_NUMBER").Replace("%N", (ChapterManager.Instance.SelectedChapterIndex + 1).ToString());

		for (int i = 0; i < m_pageButtons.Count; i++)
		{
			m_pageButtons[i].gameObject.SetActive(i < chapter.NumPages);
			if (i < chapter.NumPages)
			{
				m_pageButtons[i].interactable = i == 0 || chapter.GetPageAtIndex(i - 1).Completed;
			}
		}

		GoogleAnalyticsV4.instance.LogScreen("Page Select Screen");
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// Opens the selected page's screen at the transition midpoint, with the page's music. Also
	/// called by NamePuppyPanel once the story naming is done.
	/// </summary>
	public void OpenSelectedPage()
	{
		TransitionPanel.DoTransition( delegate() {
			ChapterPage page = ChapterManager.Instance.SelectedPage;

			AudioManager.Instance.PlayMusic( page.Music, 1f, true, 1f, false );

			// The story shown before naming the puppy closes with this switch.
			PanelManager.Instance.RemovePanel( "StoryPanel" );

			switch (page.Type)
			{
				case ChapterPage.GameType.DressUp:
					PanelManager.Instance.SwitchPanel( gameObject, "DressUpPanel" );
					DressUpPanel dressUpPanel = PanelManager.Instance.GetPanel( "DressUpPanel" ).GetComponent<DressUpPanel>();
					dressUpPanel.HideTutorial();
					dressUpPanel.ShowTutorialIfRelevant();
					break;
				case ChapterPage.GameType.HiddenObject:
					PanelManager.Instance.SwitchPanel( gameObject, "HiddenObjectPanel" );
					break;
				case ChapterPage.GameType.Programming:
					PanelManager.Instance.SwitchPanel( gameObject, "ProgrammingPanel" );
					break;
			}
		} );
	}
	#endregion

	#region Private Methods
	private void OnPageButtonClicked(int pageIndex)
	{
		ChapterManager.Instance.SelectedPageIndex = pageIndex;

		// Pages played from here are never puppy-training levels.
		ProgrammingPanel.TutorialLevel = -1;

		// The puppy is named through the story before its first programming page.
		if (ChapterManager.Instance.SelectedPage.Type == ChapterPage.GameType.Programming && string.IsNullOrEmpty(GameStateManager.Instance.PuppyName))
		{
			PanelManager.Instance.AddPanel( "StoryPanel" );
			return;
		}

		OpenSelectedPage();
	}

	private void OnBackButtonClicked()
	{
		PanelManager.Instance.SwitchPanel( gameObject, "ChapterSelectPanel" );
	}
	#endregion
}
