/*
 * Level-select button for a puppy training level. On enable it shows its number and locks itself
 * unless the matching chapter's page is completed. On click it clears that level's unlock alert,
 * sets the tutorial level and swaps in the programming panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class PuppyProgrammingLevelButton : MonoBehaviour
{
	#region Serialized Vars
	[SerializeField] private Text			m_text;
	[SerializeField] private GameObject		m_lock;
	[SerializeField] private int			m_levelNumber = 1; // 1-based index
	#endregion
	
	#region Private Vars
	#endregion
	
	#region Unity Methods
	void Start()
	{
	}
	
	void OnEnable()
	{
		Button button = GetComponent<Button>();

		m_text.text = m_levelNumber.ToString();

		// Level N unlocks once page index 5 of chapter index N-1 is completed; for example, level
		// 2 checks chapter index 1.
		bool islocked = ChapterManager.Instance.GetChapterAtIndex(m_levelNumber - 1).GetPageAtIndex(5).Completed == false;

		m_lock.SetActive(islocked);
		button.interactable = !islocked;
	}
	
	void OnDisable()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	#endregion
	
	#region Public Methods
	public void OnClick()
	{
		Debug.Log( "Going to Puppy Programming Level " + m_levelNumber );

		AlertManager.Instance.RemoveAlert("puppyTrainingLevelUnlocked.level" + m_levelNumber, true);

		// Level 1 sets TutorialLevel to 0, which the recap panels treat as training mode rather
		// than a story page.
		ProgrammingPanel.TutorialLevel = m_levelNumber - 1; // TutorialLevel starts at 0, but it's one-based index in code.

		PanelManager.Instance.RemovePanel( "ChapterSelectPanel" );
		PanelManager.Instance.SwitchPanel( "CluebookPanel", "ProgrammingPanel" );

		// The music always comes from page index 5 of chapter index 0, whichever level was picked.
		AudioManager.Instance.PlayMusic( ChapterManager.Instance.GetChapterAtIndex(0).GetPageAtIndex(5).Music, 1f, true, 1f, false );
	}
	#endregion
}
