using System;
using System.Collections;

/// <summary>
/// One page of a chapter: its game type, music, outro cutscene and display texts.
/// </summary>
public class ChapterPage
{
	public enum GameType
	{
		DressUp,
		HiddenObject,
		Programming
	}

	private GameType m_type;
	private string m_headerId;
	private string m_goodJobId;
	private string m_music;
	private string m_outroCutscene;
	private bool m_completed;

	public GameType Type
	{
		get { return m_type; }
	}

	public bool Completed
	{
		get { return m_completed; }
		set { m_completed = value; }
	}

	/// <summary>
	/// Empty, never null, when the page has no outro.
	/// </summary>
	public string OutroCutscene
	{
		get { return m_outroCutscene; }
	}

	// Resolved through Strings on each read, so the text follows the current string table.
	public string GoodJobMessage
	{
		get { return Strings.Get(m_goodJobId); }
	}

	public string Header
	{
		get { return Strings.Get(m_headerId); }
	}

	public string Music
	{
		get { return m_music; }
	}

	public static ChapterPage ParseFromHashtable(Hashtable hashtable)
	{
		ChapterPage page = new ChapterPage();
		page.m_type = (GameType)Enum.Parse(typeof(GameType), hashtable.GetStringValue("type"));
		page.m_headerId = hashtable.GetStringValue("header", string.Empty);
		page.m_goodJobId = hashtable.GetStringValue("goodJob", string.Empty);
		page.m_music = hashtable.GetStringValue("music", string.Empty);
		page.m_outroCutscene = hashtable.GetStringValue("outro", string.Empty);
		return page;
	}
}
