using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The chapters and pages from xml/chapters.json, the selected chapter and page, and which
/// chapters are unlocked.
/// </summary>
public class ChapterManager
{
	#region Private Vars
	private static ChapterManager s_instance;

	private List<Chapter> m_chapters = new List<Chapter>();
	private int m_selectedChapterIndex;
	private int m_selectedPageIndex;
	#endregion

	#region Public Properties
	public static ChapterManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new ChapterManager();
			}
			return s_instance;
		}
	}

	public int SelectedChapterIndex
	{
		get { return m_selectedChapterIndex; }
		set { m_selectedChapterIndex = value; }
	}

	public int SelectedPageIndex
	{
		get { return m_selectedPageIndex; }
		set { m_selectedPageIndex = value; }
	}

	public Chapter SelectedChapter
	{
		get { return m_chapters[m_selectedChapterIndex]; }
	}

	public ChapterPage SelectedPage
	{
		get { return SelectedChapter.GetPageAtIndex(m_selectedPageIndex); }
	}
	#endregion

	public ChapterManager()
	{
		TextAsset data = Resources.Load("xml/chapters") as TextAsset;
		Hashtable hashtable = data.text.hashtableFromJson();
		foreach (Hashtable chapter in (ArrayList)hashtable["chapters"])
		{
			m_chapters.Add(Chapter.ParseFromHashtable(chapter));
		}
	}

	#region Public Methods
	public int GetNumChapters()
	{
		return m_chapters.Count;
	}

	public Chapter GetChapterAtIndex(int chapterIndex)
	{
		return m_chapters[chapterIndex];
	}

	/// <summary>
	/// The first chapter is always open; each later one opens once every page of the chapter
	/// before it is completed.
	/// </summary>
	public bool IsChapterUnlockedAtIndex(int chapterIndex)
	{
		if (chapterIndex <= 0)
		{
			return true;
		}
		Chapter previous = m_chapters[chapterIndex - 1];
		for (int i = 0; i < previous.NumPages; i++)
		{
			if (!previous.GetPageAtIndex(i).Completed)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Returns the clue book's own instance, so callers can find it in the revealed list.
	/// </summary>
	public CluebookSuspect GetSuspectRevealedAtCurrentChapterAndPage()
	{
		foreach (CluebookSuspect suspect in CluebookManager.Instance.GetRevealedSuspects())
		{
			if (suspect.RevealedChapterIndex == m_selectedChapterIndex && suspect.RevealedPageIndex == m_selectedPageIndex)
			{
				return suspect;
			}
		}
		return null;
	}

	public bool IsSuspectRevealedAtCurrentChapterAndPage()
	{
		return GetSuspectRevealedAtCurrentChapterAndPage() != null;
	}

	public ArrayList WriteToArrayList()
	{
		ArrayList result = new ArrayList();
		foreach (Chapter chapter in m_chapters)
		{
			result.Add(chapter.WriteToHashtable());
		}
		return result;
	}

	public void ReadFromArrayList(ArrayList chapters)
	{
		for (int i = 0; i < chapters.Count && i < m_chapters.Count; i++)
		{
			m_chapters[i].ReadFromHashtable((Hashtable)chapters[i]);
		}
	}

	public void ClearSaveData()
	{
		foreach (Chapter chapter in m_chapters)
		{
			chapter.ClearSaveData();
		}
	}
	#endregion
}
