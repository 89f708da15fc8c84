/*
 * Keeps one outfit name per chapter for a single character. The names sit in an array sized from
 * the chapter count when the character is built. Each outfit can be read or set by chapter index
 * or through the selected chapter, and reset to the default outfit. The names are saved to and
 * loaded from a Hashtable keyed by the chapter index as a string.
 */
using System;
using System.Collections;

public class Character
{
    [Serializable]
    public enum CharacterName
    {
        None,
        Nancy, Bess, George, Alexa, Tommy, Sydney, Jack, Puppy, Tyler, Gustave
    }
    
    private CharacterName m_name;
    private string m_defaultOutfitName;
    /// <summary>
    /// One slot per chapter; the length is fixed at construction, so a later change in the chapter
    /// count does not resize it.
    /// </summary>
    private string[] m_outfitNames;

    /// <summary>
    /// Reads the chapter count from ChapterManager, so that must already answer before any
    /// character is built; with no default given, every slot starts as an empty string.
    /// </summary>
    public Character(CharacterName name, string defaultOutfitName = "")
    {
        m_name = name;
        m_defaultOutfitName = defaultOutfitName;

        int numChapters = ChapterManager.Instance.GetNumChapters();
        m_outfitNames = new string[numChapters];
        
        ResetAllOutfits();
    }

    public CharacterName Name
    {
        get { return m_name; }
    }

    /*The current outfit name of the current chapter.*/
    public string CurrentChapterOutfitName
    {
        get { return m_outfitNames[ChapterManager.Instance.SelectedChapterIndex]; }
        set { m_outfitNames[ChapterManager.Instance.SelectedChapterIndex] = value; }
    }

    public string LocalizedName
    {
        // For Nancy the key becomes CHARACTER_NAME_NANCY.
        get { return Strings.Get("CHARACTER_NAME_" + m_name.ToString().ToUpper()); }
    }

    public void SetOutfitName(int chapterIndex, string outfitName)
    {
        m_outfitNames[chapterIndex] = outfitName;
    }

    public string GetOutfitName(int chapterIndex)
    {
        return m_outfitNames[chapterIndex];
    }

    public void ResetOutfitForChapter(int chapterIndex)
    {
        m_outfitNames[chapterIndex] = m_defaultOutfitName;
    }

    public void ResetAllOutfits()
    {
        int numChapters = ChapterManager.Instance.GetNumChapters();
        for (int i = 0; i < numChapters; i++)
        {
            ResetOutfitForChapter(i);
        }
    }

    public Hashtable WriteToHashtable()
    {
        Hashtable hashtable = new Hashtable();

        int numChapters = m_outfitNames.Length;
        for (int chapter = 0; chapter < numChapters; chapter++)
        {
            hashtable[chapter.ToString()] = m_outfitNames[chapter];
        }

        return hashtable;
    }

    public void ReadFromHashtable(Hashtable hashtable)
    {
        // Only chapters present in the table are overwritten, so a save holding keys "0" and "1"
        // loaded into three chapters leaves chapter 2 at its current outfit.
        int numChapters = m_outfitNames.Length;
        for (int chapter = 0; chapter < numChapters; chapter++)
        {
            if (hashtable.ContainsKey(chapter.ToString()))
            {
                m_outfitNames[chapter] = hashtable[chapter.ToString()].ToString();
            }
        }    
    }
}
