/*
 * Lazily creates one shared manager that builds each named character with its default outfit and
 * tracks which garments have been tried. Untried garments are found by checking each garment
 * definition's key against the tried list. Saving and loading use a Hashtable holding the nested
 * tables of Nancy, George and Bess plus the tried list as one comma-joined string. ClearSaveData
 * returns both the tried list and those three characters to their starting state.
 */
using System;
using System.Collections.Generic;
using System.Collections;

public class CharacterManager
{
    private static CharacterManager s_instance;
    private List<string> m_outfitsTried;

    /// <summary>
    /// The dictionary field initializer runs before this body, so the assignments below have a map
    /// to fill; each Character asks ChapterManager for the chapter count here.
    /// </summary>
    public CharacterManager()
    {
        //Create characters with their default outfit.
        m_characters[Character.CharacterName.Nancy] = new Character(Character.CharacterName.Nancy, "nancyTop01-01_Default");
        m_characters[Character.CharacterName.George] = new Character(Character.CharacterName.George, "georgeTop01-01_Default");
        m_characters[Character.CharacterName.Bess] = new Character(Character.CharacterName.Bess, "bessTop01-01_Default");
        m_characters[Character.CharacterName.Alexa] = new Character(Character.CharacterName.Alexa, "alexaStory_Default");
        m_characters[Character.CharacterName.Jack] = new Character(Character.CharacterName.Jack, "jackStory");
        m_characters[Character.CharacterName.Sydney] = new Character(Character.CharacterName.Sydney, "sydneyStory");
        m_characters[Character.CharacterName.Tommy] = new Character(Character.CharacterName.Tommy, "tommyStory_Default");
        m_characters[Character.CharacterName.Tyler] = new Character(Character.CharacterName.Tyler, "tylerStory");
        m_characters[Character.CharacterName.Puppy] = new Character(Character.CharacterName.Puppy, "puppyStory");
        m_characters[Character.CharacterName.Gustave] = new Character(Character.CharacterName.Gustave, "gustaveStory");

        m_outfitsTried = new List<string>();
        
        // Each character already starts on its default outfit, so this call repeats that work for
        // the three main characters.
        ResetOutfits();
    }

    private static string s_hashTableKey = "CharacterManager";

    public List<string> OutfitsTried
    {
        get { return m_outfitsTried; }
        set { m_outfitsTried = value; }
    }

    /// <summary>
    /// The first access builds the manager, which in turn needs ChapterManager.Instance to be
    /// ready.
    /// </summary>
    public static CharacterManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new CharacterManager();
            }

            return s_instance;
        }
    }

    public static string HashTableKey
    {
        get { return s_hashTableKey; }
    }

    public Dictionary<Character.CharacterName, Character> Characters
    {
        get { return m_characters; }
    }

    /// <summary>
    /// The 3 is only a starting capacity; the dictionary grows to hold all ten characters added in
    /// the constructor.
    /// </summary>
    private Dictionary<Character.CharacterName, Character> m_characters = 
                            new Dictionary<Character.CharacterName, Character>(3);

    //Completely reset each characters outfit names.
    public void ResetOutfits()
    {
        // Only Nancy, George and Bess are reset; every other character keeps whatever outfit names
        // it holds.
        m_characters[Character.CharacterName.Nancy].ResetAllOutfits();
        m_characters[Character.CharacterName.George].ResetAllOutfits();
        m_characters[Character.CharacterName.Bess].ResetAllOutfits();
    }

    /* Gets a list of garments from the garment library that have not been tried yet. */
    public List<string> GetUntriedOutfits()
    {
        List<string> untriedList = new List<string>();

        // The result follows the enumeration order of GarmentDefinitions; with an empty tried list
        // every key is returned.
        foreach(KeyValuePair<string, GarmentDefinition> garment in GarmentDefinition.GarmentDefinitions)
        {
            if (!m_outfitsTried.Contains(garment.Key))
            {
                untriedList.Add(garment.Key);
            }
        }
        return untriedList;
    }

    private void InitializeCharacter(Character.CharacterName name, string defaultOutfit)
    {
        m_characters[name] = new Character(name, defaultOutfit);
    }

    public Hashtable WriteToHashtable()
    {
        Hashtable result = new Hashtable();

        result["NancyHash"] = m_characters[Character.CharacterName.Nancy].WriteToHashtable();
        result["GeorgeHash"] = m_characters[Character.CharacterName.George].WriteToHashtable();
        result["BessHash"] = m_characters[Character.CharacterName.Bess].WriteToHashtable();
        // Only Nancy, George and Bess are saved. Tried outfits are joined by commas, so ["a","b"]
        // becomes "a,b"; an empty list becomes "", which reads back as an empty list.
        result["outfitsTried"] = string.Join(",",m_outfitsTried.ToArray());
        return result;
    }

    public void ReadFromHashtable(Hashtable hashtable)
    {
        // NancyHash marks a saved manager; without it nothing is loaded and the current state
        // stays. The George and Bess tables are read without their own check.
        if (hashtable.ContainsKey("NancyHash"))
        {
            m_characters[Character.CharacterName.Nancy].ReadFromHashtable
                                                        ((Hashtable)hashtable["NancyHash"]);
            m_characters[Character.CharacterName.George].ReadFromHashtable
                                                        ((Hashtable)hashtable["GeorgeHash"]);
            m_characters[Character.CharacterName.Bess].ReadFromHashtable
                                                        ((Hashtable)hashtable["BessHash"]);
            if (hashtable.ContainsKey("outfitsTried"))
            {
                // A new list replaces the old one, so a list obtained earlier through OutfitsTried
                // no longer reflects the loaded data.
                m_outfitsTried = new List<string>();

                // RemoveEmptyEntries turns "a,,b" into a and b, and an empty string into no
                // entries at all.
                string[] tryList = hashtable["outfitsTried"].ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                int length = tryList.Length;
                for (int i = 0; i < length; i++)
                    m_outfitsTried.Add(tryList[i]);
            }
        }
    }

    public void ClearSaveData()
    {
        // Clears the existing list in place, unlike loading, so references obtained from
        // OutfitsTried see the change.
        m_outfitsTried.Clear();
        ResetOutfits();
    }
}
