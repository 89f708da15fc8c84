/*
 * Holds a chapter's parsed pages and its best star rating. Only progress is saved: each page's
 * completed flag by position, plus the rating.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A chapter's pages and its one puppy-programming star rating.
/// </summary>
public class Chapter
{
	private List<ChapterPage> m_pages = new List<ChapterPage>();
	private int m_starRating;

	public int NumPages
	{
		get { return m_pages.Count; }
	}

	public int StarRating
	{
		get { return m_starRating; }
	}

	/// <summary>
	/// Keeps the best rating, so replaying a level never lowers it.
	/// </summary>
	public void SetStarRating(int stars)
	{
		// With a rating of 2, a call with 1 leaves it at 2 and a call with 3 makes it 3.
		if (stars > m_starRating)
		{
			m_starRating = stars;
		}
	}

	public ChapterPage GetPageAtIndex(int pageIndex)
	{
		return m_pages[pageIndex];
	}

	public static Chapter ParseFromHashtable(Hashtable hashtable)
	{
		Chapter chapter = new Chapter();
		foreach (Hashtable page in (ArrayList)hashtable["pages"])
		{
			chapter.m_pages.Add(ChapterPage.ParseFromHashtable(page));
		}
		return chapter;
	}

	public Hashtable WriteToHashtable()
	{
		ArrayList completed = new ArrayList();
		foreach (ChapterPage page in m_pages)
		{
			completed.Add(page.Completed);
		}
		Hashtable result = new Hashtable();
		result["pagesCompleted"] = completed;
		result["starRating"] = m_starRating;
		return result;
	}

	public void ReadFromHashtable(Hashtable hashtable)
	{
		// The loaded rating is set directly, not through SetStarRating, so a lower saved value
		// replaces the current one.
		m_starRating = hashtable.GetIntValue("starRating", 0);
		ArrayList completed = hashtable["pagesCompleted"] as ArrayList;
		// The loop stops at the shorter of the saved list and the pages. Pages without a saved
		// flag keep theirs, and a missing entry skips the loop.
		for (int i = 0; completed != null && i < completed.Count && i < m_pages.Count; i++)
		{
			m_pages[i].Completed = bool.Parse(completed[i].ToString());
		}
	}

	public void ClearSaveData()
	{
		m_starRating = 0;
		foreach (ChapterPage page in m_pages)
		{
			page.Completed = false;
		}
	}
}
