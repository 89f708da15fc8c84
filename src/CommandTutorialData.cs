using UnityEngine;

[System.Serializable]
/// <summary>
/// Data related to a command's tutorial data
/// </summary>
public class CommandTutorialData
{
    [SerializeField]
    private Command m_command;
    [SerializeField]
    private Character.CharacterName m_character;
    [SerializeField]
    private string m_voClipName;
    [SerializeField]
    private string m_stringId;

    /// <summary>
    /// The command associated with this tutorial data
    /// </summary>
    public Command Command
    {
        get { return m_command; }
    }

    /// <summary>
    /// The character involved in this tutorial
    /// </summary>
    public Character.CharacterName Character
    {
        get { return m_character; }
    }

    /// <summary>
    /// The VO clip name
    /// </summary>
    public string VoClipName
    {
        get { return m_voClipName; }
    }

    /// <summary>
    /// The string id
    /// </summary>
    public string StringId
    {
        get { return m_stringId; }
    }
}
