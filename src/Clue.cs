using System.Collections;

/// <summary>
/// One clue of a clue-book page: a hidden object whose discovery a character comments on.
/// </summary>
public class Clue
{
	private string m_id;
	private string m_character;
	private string m_stringId;
	private string m_vo;

	public Clue(string id, string character, string stringId, string vo)
	{
		m_id = id;
		m_character = character;
		m_stringId = stringId;
		m_vo = vo;
	}

	/// <summary>
	/// The hidden-object id, also the name of the clue's anchor in CluebookLayout.
	/// </summary>
	public string Id
	{
		get { return m_id; }
	}

	/// <summary>
	/// Resolved through Strings on each read, like the hidden object's own name.
	/// </summary>
	public string Name
	{
		get { return Strings.Get(m_id); }
	}

	/// <summary>
	/// A Character.CharacterName value name, such as "Nancy".
	/// </summary>
	public string Character
	{
		get { return m_character; }
	}

	public string StringId
	{
		get { return m_stringId; }
	}

	/// <summary>
	/// Voice clip name under vo/, or an empty string when the line has none.
	/// </summary>
	public string Vo
	{
		get { return m_vo; }
	}

	public static Clue ParseFromHashtable(Hashtable hashtable)
	{
		string id = hashtable.GetStringValue("id");
		string character = hashtable.GetStringValue("character");
		string stringId = hashtable.GetStringValue("stringId");
		string vo = hashtable.GetStringValue("vo", string.Empty);

		return new Clue(id, character, stringId, vo);
	}
}
