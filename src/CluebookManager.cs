using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Clue-book data from xml/cluebook: the clues of each hidden-object page and the suspects. A clue
/// counts as found once its page is completed, so nothing has to record finds.
/// </summary>
public class CluebookManager
{
	private static CluebookManager s_instance;

	private List<CluebookChapter> m_chapters = new List<CluebookChapter>();
	private List<CluebookSuspect> m_suspects = new List<CluebookSuspect>();

	public static CluebookManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new CluebookManager();
			}
			return s_instance;
		}
	}

	private CluebookManager()
	{
		TextAsset data = Resources.Load("xml/cluebook") as TextAsset;
		Hashtable hashtable = data.text.hashtableFromJson();

		ArrayList chapters = (ArrayList)hashtable["chapters"];
		for (int i = 0, count = chapters.Count; i < count; ++i)
		{
			m_chapters.Add(CluebookChapter.ParseFromHashtable((Hashtable)chapters[i]));
		}
		// The clue tab walks chapters by list position, so they are kept in index order.
		m_chapters.Sort((a, b) => a.Index.CompareTo(b.Index));

		ArrayList suspects = (ArrayList)hashtable["suspects"];
		for (int i = 0, count = suspects.Count; i < count; ++i)
		{
			m_suspects.Add(CluebookSuspect.ParseFromHashtable((Hashtable)suspects[i]));
		}
	}

	/// <summary>
	/// The same suspect instances on every call, in data order.
	/// </summary>
	public List<CluebookSuspect> GetRevealedSuspects()
	{
		return m_suspects.FindAll(suspect => suspect.Revealed);
	}

	public List<int> GetChapterIndexes()
	{
		return m_chapters.ConvertAll(chapter => chapter.Index);
	}

	public List<int> GetPageIndexes(int chapterIndex)
	{
		return GetChapterByIndex(chapterIndex).Pages.ConvertAll(page => page.Index);
	}

	public CluebookChapter GetChapterByIndex(int chapterIndex)
	{
		return m_chapters.Find(chapter => chapter.Index == chapterIndex);
	}

	public List<Clue> GetClues()
	{
		return CollectClues(false);
	}

	public List<Clue> GetFoundClues()
	{
		return CollectClues(true);
	}

	/// <summary>
	/// The selected page's clues, or null when that page has none.
	/// </summary>
	public List<Clue> GetCurrentClues()
	{
		CluebookPage page = GetCurrentPage();
		if (page == null || page.Clues.Count == 0)
		{
			return null;
		}
		return page.Clues;
	}

	/// <summary>
	/// Looks only at the selected page; null when the id is not one of its clues.
	/// </summary>
	public Clue GetClueForId(string id)
	{
		CluebookPage page = GetCurrentPage();
		return page == null ? null : page.GetClueById(id);
	}

	public Clue GetClueForIdFromAllChapters(string id)
	{
		for (int i = 0, count = m_chapters.Count; i < count; ++i)
		{
			List<CluebookPage> pages = m_chapters[i].Pages;
			for (int j = 0, pageCount = pages.Count; j < pageCount; ++j)
			{
				Clue clue = pages[j].GetClueById(id);
				if (clue != null)
				{
					return clue;
				}
			}
		}
		return null;
	}

	private CluebookPage GetCurrentPage()
	{
		CluebookChapter chapter = GetChapterByIndex(ChapterManager.Instance.SelectedChapterIndex);
		return chapter == null ? null : chapter.GetPageByIndex(ChapterManager.Instance.SelectedPageIndex);
	}

	private List<Clue> CollectClues(bool foundOnly)
	{
		List<Clue> clues = new List<Clue>();
		for (int i = 0, count = m_chapters.Count; i < count; ++i)
		{
			CluebookChapter chapter = m_chapters[i];
			for (int j = 0, pageCount = chapter.Pages.Count; j < pageCount; ++j)
			{
				CluebookPage page = chapter.Pages[j];
				if (!foundOnly || ChapterManager.Instance.GetChapterAtIndex(chapter.Index).GetPageAtIndex(page.Index).Completed)
				{
					clues.AddRange(page.Clues);
				}
			}
		}
		return clues;
	}
}
