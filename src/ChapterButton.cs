/*
 * Shows a chapter's 1-based number and lock state whenever it is enabled. On click it selects that
 * chapter and switches to the page select panel.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One chapter on the chapter select screen; locked until ChapterManager unlocks its chapter.
/// </summary>
public class ChapterButton : MonoBehaviour
{
	#region Serialized Vars
	[SerializeField] private Text			m_text;
	[SerializeField] private GameObject		m_lock;
	[SerializeField] private int			m_chapterIndex; // 0-based index
	#endregion

	#region Unity Methods
	void Awake()
	{
		GetComponent<Button>().onClick.AddListener( delegate() { OnClick(); } );
	}

	void OnEnable()
	{
		Button button = GetComponent<Button>();

		// The %N in CHAPTER_NUMBER gets the 1-based number, so index 0 shows as 1.
		m_text.text = Strings.Get("CHAPTER_NUMBER").Replace("%N", (m_chapterIndex + 1).ToString());

		bool islocked = !ChapterManager.Instance.IsChapterUnlockedAtIndex(m_chapterIndex);

		m_lock.SetActive(islocked);
		button.interactable = !islocked;
	}
	#endregion

	#region Private Methods
	private void OnClick()
	{
		// The chapter is selected before the switch, so SelectedChapter already points at it when
		// the page panel opens.
		ChapterManager.Instance.SelectedChapterIndex = m_chapterIndex;

		PanelManager.Instance.SwitchPanel( "ChapterSelectPanel", "PageSelectPanel" );
	}
	#endregion
}
