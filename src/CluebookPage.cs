/*
 * Holds one cluebook page: its index and its list of clues. ParseFromHashtable builds a page from
 * an index value and a clues ArrayList of hashtables, each passed in order to
 * Clue.ParseFromHashtable.
 */
using System.Collections;
using System.Collections.Generic;




public class CluebookPage
{
    private int m_index;
    private List<Clue> m_clues;

    public CluebookPage(int index, List<Clue> clues)
    {
        m_index = index;
        m_clues = clues;
    }

    public int Index
    {
        get { return m_index; }
    }

    public List<Clue> Clues
    {
        get
        {
            // Returns the stored list itself, so changes made by callers show up in the page.
            return m_clues;
        }
    }

    public static CluebookPage ParseFromHashtable(Hashtable hashtable)
    {
        int index = int.Parse(hashtable["index"].ToString());
        List<Clue> clues = new List<Clue>();

        ArrayList cluesArray = (ArrayList)hashtable["clues"];
        for (int i = 0, count = cluesArray.Count; i < count; ++i)
        {
            Hashtable clueHashtable = (Hashtable)cluesArray[i];
            Clue clue = Clue.ParseFromHashtable(clueHashtable);
            clues.Add(clue);
        }

        return new CluebookPage(index, clues);
    }

    /// <summary>
    /// Linear scan; the first clue with a matching Id wins, and null means no match.
    /// </summary>
    public Clue GetClueById(string id)
    {
        for (int i = 0, count = m_clues.Count; i < count; ++i)
        {
            Clue clue = m_clues[i];
            if (clue.Id == id)
                return clue;
        }

        return null;
    }
}
