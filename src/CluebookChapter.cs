using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The clue-book pages of one game chapter, keyed by the chapter's page index.
/// </summary>
public class CluebookChapter
{
	private int m_index;
	private List<CluebookPage> m_pages;

	public CluebookChapter(int index, List<CluebookPage> pages)
	{
		m_index = index;
		m_pages = pages;
	}

	public int Index
	{
		get { return m_index; }
	}

	public List<CluebookPage> Pages
	{
		get { return m_pages; }
	}

	/// <summary>
	/// Looks the page up by its index value, not by its position in the list; null when absent.
	/// </summary>
	public CluebookPage GetPageByIndex(int pageIndex)
	{
		return m_pages.Find(page => page.Index == pageIndex);
	}

	public static CluebookChapter ParseFromHashtable(Hashtable hashtable)
	{
		int index = hashtable.GetIntValue("index");
		List<CluebookPage> pages = new List<CluebookPage>();

		ArrayList pagesArray = (ArrayList)hashtable["pages"];
		for (int i = 0, count = pagesArray.Count; i < count; ++i)
		{
			pages.Add(CluebookPage.ParseFromHashtable((Hashtable)pagesArray[i]));
		}
		pages.Sort((a, b) => a.Index.CompareTo(b.Index));

		return new CluebookChapter(index, pages);
	}
}
