/*
 * Describes a cluebook suspect: a name string id, two image ids and the chapter and page whose
 * completion reveals it. ParseFromHashtable reads these from the keys name, image, image2,
 * revealedChapterIndex and revealedPageIndex. Name and Revealed are worked out on every read
 * rather than stored, so they follow the current strings and chapter progress.
 */
using System.Collections.Generic;



using System.Collections;


public class CluebookSuspect
{
    private string m_nameId;
    private string m_imageId;
    private string m_imageId2;
    private int m_revealedChapterIndex;
    private int m_revealedPageIndex;
    private List<string> m_descriptionIds;

    public CluebookSuspect(string nameId, string imageId, string imageId2, int revealedChapterIndex, int revealedPageIndex)
    {
        m_nameId = nameId;
        m_imageId = imageId;
        m_imageId2 = imageId2;
        m_revealedChapterIndex = revealedChapterIndex;
        m_revealedPageIndex = revealedPageIndex;
    }

    public string Name
    {
        get { return Strings.Get(m_nameId); }
    }

    public string ImageId
    {
        get { return m_imageId; }
    }

    public string ImageId2
    {
        get { return m_imageId2; }
    }

    public int RevealedChapterIndex
    {
        get { return m_revealedChapterIndex; }
    }

    public int RevealedPageIndex
    {
        get { return m_revealedPageIndex; }
    }

    public bool Revealed
    {
        // Looks up the chapter at m_revealedChapterIndex, then its page at m_revealedPageIndex,
        // and reports that page's Completed flag; indices 2 and 0 mean the suspect shows once page
        // 0 of chapter 2 is done.
        get { return ChapterManager.Instance.GetChapterAtIndex(m_revealedChapterIndex).GetPageAtIndex(m_revealedPageIndex).Completed; }
    }

    public static CluebookSuspect ParseFromHashtable(Hashtable hashtable)
    {
        string nameId = hashtable.GetStringValue("name");
        string imageId = hashtable.GetStringValue("image");
        string imageId2 = hashtable.GetStringValue("image2");
        int chapterIndex = hashtable.GetIntValue("revealedChapterIndex");
        int pageIndex = hashtable.GetIntValue("revealedPageIndex");

        return new CluebookSuspect(nameId, imageId, imageId2, chapterIndex, pageIndex);
    }
}
