/*
 * Runs one hidden-object level. On enable it reads a JSON level chosen by the selected chapter and
 * page and, if needed, waits for an asset batch to load. It then trims the slots to eight where
 * more are defined and fills each slot with a distinct item, using a backtracking search that
 * takes its slot and item order from PrimeSearch sequences. Each filled slot gets a HiddenObject
 * and a thumbnail. During play the panel pans and pinch-zooms the background inside the bounds
 * from GetClampedBackgroundPosition, and runs the hint button, miss counting and cluebook pages. A
 * recap panel replaces it once every object is found, and disabling it tears down everything it
 * spawned.
 */
using System;
using System.Collections.Generic;
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class HiddenObjectPanel : MonoBehaviour
{
    public enum GameMode
    {
        Words,
        Image,
        Silhouette
    }

    /// <summary>
    /// One placement point read from the level's "slots" array. Item stays null until
    /// ChooseItemForSlotRecursive assigns one of AllowedItems, and PageIndex stays 0 when the JSON
    /// omits "pageIndex".
    /// </summary>
    private class Slot
    {
        public Vector2 Position;
        public int Depth;
        public string Item;
        public int PageIndex;
        public bool IsClue;
        public List<string> AllowedItems = new List<string>();
    }

    private class AllowedItem
    {
        public string ID;
        public List<Slot> AvailableSlots;
    }

    public delegate void ReadyHandler();

    public static event ReadyHandler ReadyEvent;

    
    /// <summary>
    /// Compared with equality in OnMissedClickCatcherMouseUp, so the hint button flashes only on
    /// this exact miss count.
    /// </summary>
    private const int NumMissedToFlashHintButton = 5;
    /// <summary>
    /// Reference view height in canvas units. Screen-pixel drags are scaled by BaseCameraHeight /
    /// Screen.height, and the visible width is this times m_aspectRatio.
    /// </summary>
    private const float BaseCameraHeight = 768.0f;
    /// <summary>
    /// Zoom change per screen pixel of pinch-distance change: a pinch that widens by 100 px raises
    /// the scale by 0.2.
    /// </summary>
    private const float ScaleSpeed = 0.002f;
    /// <summary>
    /// Slot lists longer than this are cut down to all clue slots plus random non-clue slots. With
    /// more clue slots than this, all of them are kept.
    /// </summary>
    private const int MaxSlotCount = 8; // max # of usable slots in this scene
    private const float MaxDoupleTapTime = .5f;
    
    [SerializeField] private Button m_optionsButton;
    [SerializeField] private Button m_hintButton;
    [SerializeField] private Button m_clueBookButton;
    [SerializeField] private Transform[] m_spawnPointTransforms;
    [SerializeField] private List<HiddenObjectThumbnail> m_thumbnails;
    [SerializeField] private RectTransform m_mainTransform;
    [SerializeField] private HiddenObjectCluePopupQueue m_cluePopupQueue;
    [SerializeField] private GridLayoutGroup m_gridLayoutGroup;
    [SerializeField] private Canvas m_defaultFrontCanvas;
    [SerializeField] private GameObject m_foundObjectBurstPrefab;
    [SerializeField] private RectTransform m_popupTransform;
    [SerializeField] private HiddenObjectCluebookPanel m_cluebook;

    private static HiddenObjectPanel _instance;

    private GameMode m_gameMode;
    private GameObject m_hiddenObjectPrefab;

    private List<HiddenObject> m_hiddenObjects = new List<HiddenObject>();
    private List<GameObject> m_images = new List<GameObject>();
    private Dictionary<string, GameImage> m_listItems = new Dictionary<string, GameImage>();

    private float m_maxBackgroundHorizontalScroll;
    private float m_maxBackgroundVerticalScroll;

    private Vector3 m_lastMousePosition;
    /// <summary>
    /// Index 0 holds finger ID 0 and index 1 holds finger ID 1. Awake adds both null entries so
    /// ProcessTouchInput can assign by index.
    /// </summary>
    private List<Touch?> m_touches = new List<Touch?>(2);

    private RectTransform m_backgroundTransform;

    private bool m_isZoomedIn;
    private bool m_isZooming;
    private bool m_isScrollingToTarget;

    private float m_lastTapTime;

    private float m_backgroundWidth;
    private float m_backgroundHeight;
    private float m_aspectRatio;

    private Canvas m_canvas;

    private ITween<Vector3> m_mainTween;
    private ITween<Color> m_hintButtonFlashTween;
    private bool m_isPaused;

    private bool m_missedCatcherMouseDown;
    private int m_numMisses;
    private bool m_isSilhouette;
    private bool m_isInCluebook;
    private int m_currentCluebookPage;
    private string m_loadBatch;
    /// <summary>
    /// Lower bound for pinch zoom. It is set from the background size so the background still
    /// covers the panel when fully zoomed out.
    /// </summary>
    private float m_zoomedOutScale;
    /// <summary>
    /// Set in cluebook mode so touch and mouse drags no longer move or zoom the background.
    /// </summary>
    private bool m_cameraDragDisabled;
    private bool m_hintUsed;
    private bool m_hintButtonDisabled;
	/// <summary>
	/// Clue labels switched on for the current cluebook page, kept so the next page change can
	/// switch them off again.
	/// </summary>
	private List<GameObject> m_activatedTextFields;
    private string m_backgroundName;

    public bool IsSilhouette
    {
        get { return m_isSilhouette; }
    }

    public bool IsInCluebook
    {
        get { return m_isInCluebook; }
    }

    public bool HintButtonDisabled
    {
        get
        {
            return m_hintButtonDisabled;
        }
        // Keeps the button's interactable state in step with the flag. OnHintButtonAvailable
        // checks the flag, so a disabled button stays off after the hint cooldown ends.
        set
        {
            m_hintButtonDisabled = value;
            if (m_hintButtonDisabled)
            {
                m_hintButton.interactable = false;
            }
            else
            {
                m_hintButton.interactable = true;
            }
        }
    }

    public string BackgroundName
    {
        get { return m_backgroundName;}
    }

    public bool Paused
    {
        get { return m_isPaused; }
        set { m_isPaused = value; }
    }
    
    public static HiddenObjectPanel Instance
    {
        get {return _instance;}
    }

    public Transform PopupTransform
    {
        get
        { return m_popupTransform; }
    }

    public List<HiddenObject> HiddenObjects
    {
        get{return m_hiddenObjects;}
    }

    private GameMode Mode
    {
        get { return m_gameMode; }
    }

    private float MainScale
    {
        get
        {
            return m_mainTransform.localScale.x;
        }
        set
        {
            m_mainTransform.localScale = new Vector3(value,value,value);
        }
    }

    public Transform MainTransform
    {
        get
        {
            return m_mainTransform;
        }
    }

    private void Awake ()
    {
        // Sets the static Instance. With more than one panel alive, the last to wake wins.
        _instance = this;

        m_touches.Add(null);
        m_touches.Add(null);
        // Captured once, so a later resolution or orientation change is not reflected in the clamp
        // bounds.
        m_aspectRatio = (float)Screen.width / Screen.height;

        m_optionsButton.onClick.AddListener(() => OnOptionsButtonClicked());
        m_hintButton.onClick.AddListener(() => OnHintButtonPressed());
        m_clueBookButton.onClick.AddListener(() => OnClueBookButtonPressed());

        m_hiddenObjectPrefab = (GameObject)Resources.Load("HiddenObject");
        m_canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
        m_activatedTextFields = new List<GameObject>();
    }

    private void Start ()
    {
    }

    private void OnEnable()
    {

        HiddenObject.FoundEvent += OnHiddenObjectFound;
        PanelManager.OnPanelRemoved += OnPanelRemoved;
        HiddenObjectCluebookPanel.PageChange += OnHiddenObjectCluebookPageChange;
        GameStateManager.GamePause += OnGamePause;
        GameStateManager.GameUnpause += OnGameUnpause;

        m_hiddenObjects.Clear();
        m_images.Clear();

        HintButtonDisabled = false;

        m_hintUsed = false;
        m_numMisses = 0;
        
        m_optionsButton.enabled = true;

        // Builds the level key from the chapter and page indices; chapter 2, page 3 loads
        // "xml/hidden_object_level_c2_p3".
        string levelName = "c" + ChapterManager.Instance.SelectedChapterIndex + "_p" + ChapterManager.Instance.SelectedPageIndex;

        // this could also be a predefined page 
        TextAsset levelTextAsset = Resources.Load("xml/hidden_object_level_" + levelName) as TextAsset;
        // Without a level file the panel stays empty, but the event subscriptions above are
        // already in place and OnDisable removes them.
        if (levelTextAsset == null)
        {
            return;
        }
        Hashtable levelHashtable = (Hashtable)MiniJSON.jsonDecode(levelTextAsset.text);
        Resources.UnloadAsset(levelTextAsset);

        // The "mode" value decides both flags; any other value, including a missing one, leaves
        // the regular scrolling mode.
        m_isSilhouette = levelHashtable.GetStringValue("mode",string.Empty).ToLower() == "silhouette";
        m_isInCluebook = levelHashtable.GetStringValue("mode", string.Empty).ToLower() == "cluebook";
        Debug.Log("Mode: " + levelHashtable.GetStringValue("mode", string.Empty).ToLower());

        m_loadBatch = levelHashtable.GetStringValue("loadBatch", string.Empty);

        // With a batch, setup waits for AssetManager's callback behind a LoadingPanel. Without
        // one, it runs immediately. OnLoadBatchComplete removes the LoadingPanel in both cases.
        if (m_loadBatch != string.Empty)
        {
            PanelManager.Instance.AddPanel("LoadingPanel");
            AssetManager.LoadBatch(m_loadBatch, () => OnLoadBatchComplete(levelHashtable));
        }
        else
        {
            OnLoadBatchComplete(levelHashtable);
        }

        if (GameStateManager.Instance.HasBeatenGame)
        {
            CharmManager.Instance.SetCharmValue("LOOP",1);
        }

        GoogleAnalyticsV4.instance.LogScreen("Hidden Object Screen");
    }

    private void OnLoadBatchComplete(Hashtable levelHashtable)
    {
        string background = (string)levelHashtable["background"];

        // Clears the main transform's Image and recenters it, because the background image created
        // below becomes its first child.
        Destroy(m_mainTransform.GetComponent<Image>());
        m_mainTransform.anchorMin = new Vector2(.5f, .5f);
        m_mainTransform.anchorMax = new Vector2(.5f, .5f);
        m_mainTransform.anchoredPosition = Vector2.zero;

        m_isZoomedIn = false;
        m_isZooming = false;
        m_isScrollingToTarget = false;
        m_cameraDragDisabled = false;

        m_lastTapTime = 0f;

        // create background
        GameImage backgroundImage = GameImage.CreateImage(background);
        m_backgroundTransform = backgroundImage.GetComponent<RectTransform>();
        m_backgroundTransform.SetParent(m_mainTransform);
        m_backgroundTransform.anchoredPosition = Vector2.zero;
        m_backgroundTransform.localPosition = Vector3.zero;
        m_backgroundTransform.localScale = Vector3.one;
        // First sibling, so hidden objects later parented to m_mainTransform draw on top of the
        // background.
        m_backgroundTransform.SetAsFirstSibling();
        
        m_backgroundWidth = backgroundImage.Width;
        m_backgroundHeight = backgroundImage.Height;
        m_backgroundName = background;


        RectTransform mainTransformRect = GetComponent<RectTransform>();
        float backgroundWidthScaled = mainTransformRect.rect.width/m_backgroundWidth;
        float backgroundHeightScaled = mainTransformRect.rect.height/m_backgroundHeight;
        // Takes the larger ratio so the background covers the panel on both axes. For a 1024x768
        // panel and a 2048x1024 background, the ratios are 0.5 and 0.75. The result is 0.75,
        // giving 1536x768.
        m_zoomedOutScale = Mathf.Max(backgroundWidthScaled, backgroundHeightScaled);
        m_mainTransform.localScale = new Vector3(m_zoomedOutScale,m_zoomedOutScale,m_zoomedOutScale);

        ArrayList slotsDictionaries = (ArrayList)levelHashtable["slots"];

        ////////////////////
        // SELECT A USABLE SUBSET , IN THE CASE THERE ARE TOO MANY SLOTS, 
        // picking random slots
        ////////////////////
        if (slotsDictionaries.Count < MaxSlotCount)
        {
            // not enough slots, warn the user
            Debug.LogError("ONLY " + slotsDictionaries.Count + " out of " + MaxSlotCount + " SLOTS DEFINED");
        }

        List<Slot> slots = new List<Slot>();
        for (int i=0 ;i<slotsDictionaries.Count ; i++)
        {
            Hashtable slotDictionary = (Hashtable)slotsDictionaries[i];

            Slot slot = new Slot();

            // The unboxing casts require the parsed JSON numbers to be doubles. Any other boxed
            // type throws InvalidCastException.
            slot.Position.x = (float)(double) slotDictionary["x"];
            slot.Position.y = (float)(double) slotDictionary["y"];
            slot.Depth = (int)(double)slotDictionary["depth"];
            slot.IsClue = slotDictionary.GetBoolValue("isClue",false);
            if(slotDictionary.ContainsKey("pageIndex"))
            {
                // Parsed through ToString, so any numeric or string representation of the page
                // index is accepted.
                slot.PageIndex = int.Parse(slotDictionary["pageIndex"].ToString());
            }

            ArrayList allowedObjects = (ArrayList)slotDictionary["allowedObjects"];

            for (int j=0 ;j<allowedObjects.Count ; j++)
            {
                slot.AllowedItems.Add((string) allowedObjects[j]);
            }

            slots.Add(slot);
        }

        int numSlots = slots.Count;
        // Example: 12 slots with 3 clues keeps the 3 clue slots and draws 5 of the 9 others at
        // random, without repeats. Since numSlots exceeds MaxSlotCount, enough non-clue slots
        // always remain to draw from.
        if (numSlots > MaxSlotCount)
        {
             // filter out so there are just the usable # of slots
            List<Slot> subSlots = new List<Slot>();

            List<Slot> substituteSlots = new List<Slot>();
            int clueCount = 0;

            for (int i = 0; i < numSlots; ++i)
            {
                Slot currentSlot = slots[i];
                if(currentSlot.IsClue)
                {
                    subSlots.Add(currentSlot);
                    clueCount++;
                }
                else
                {
                    substituteSlots.Add(currentSlot);
                }
            }
            int numberOfSlotsToAdd = MaxSlotCount - clueCount;
            for (int i = 0; i < numberOfSlotsToAdd; i++)
            {
                int random = UnityEngine.Random.Range(0, substituteSlots.Count);
                Slot randomSlot = substituteSlots[random];
                subSlots.Add(randomSlot);
                // Removing the drawn slot prevents it from being picked twice.
                substituteSlots.Remove(randomSlot);
            }

            slots = subSlots;
        }
        ////////////////////
        // choose allowed item for each slot
        //
        // PRIME APPROACH
        // 1. decide the the order of picking slots using big fat primes from PrimeSearch object
        // 2. pick items from the slots pointed by each big fat prime
        // 3. if some item found to be un-assginable in the preceeding recursion process, then backtrack
        // 3. if all item are filled , then we are done
        ////////////////////
        List<string> chosenItemIDs = new List<string>(slots.Count);

        PrimeSearch slotPrimeSearch = new PrimeSearch();
        // Sets the order in which the recursion visits slots; each recursion level takes the next
        // index from this sequence.
        slotPrimeSearch.Initialize(slots.Count);

        // On failure only an error is logged and setup continues with the assignments left by the
        // search.
        if (!ChooseItemForSlotRecursive(slots, slotPrimeSearch, chosenItemIDs))
        {
            Debug.LogError("NO POSSIBLE COMBINATION. ADD MORE ITEMS TO SLOTS!");
        }

	    // The cluebook panel is visible only in cluebook mode.
	    if (m_isInCluebook)
	    {
		    m_cluebook.gameObject.SetActive(true);
	    }
	    else
	    {
		    m_cluebook.gameObject.SetActive(false);
	    }

	    CluebookLayout cluebookLayout = FindObjectOfType<CluebookLayout>();
		////////////////////
        // Instantiate Hidden Objects
        ////////////////////
        slots.Shuffle();

        for(int i=0 ;i<slots.Count ; i++)
        {
            Slot slot = slots[i];

            Vector3 spawnPosition = Vector3.zero;
            Vector3 spawnScale = Vector3.one;

            // In cluebook mode, world position and scale come from the layout transform for the
            // slot's page and item. Without a layout, the object spawns at the origin with unit
            // scale.
            if (IsInCluebook && cluebookLayout != null)
            {
                // In cluebook mode the spawn point comes from the layout page, keyed by the slot's
                // assigned item.
                Transform targetTransform = cluebookLayout.GetClueTransformFromLayoutPage(slot.PageIndex, slot.Item);
                spawnPosition = targetTransform.transform.position;
                spawnScale = targetTransform.transform.localScale;
            }
            else
            {
                // Outside the cluebook the slot coordinates are local to m_mainTransform, so
                // objects pan and zoom with the background.
                spawnPosition = slot.Position;
            }

            GameObject hiddenObj        = Instantiate(m_hiddenObjectPrefab) as GameObject;
            if (m_isInCluebook)
            {
                hiddenObj.transform.SetParent(m_cluebook.ClueParent);
                hiddenObj.transform.localScale = spawnScale;
                hiddenObj.transform.position = spawnPosition;
            }
            else
            {
                hiddenObj.transform.SetParent(m_mainTransform);
                hiddenObj.transform.localScale = Vector3.one;
                hiddenObj.transform.localPosition = spawnPosition;

            }
            HiddenObject hiddenObjScript = hiddenObj.GetComponent<HiddenObject>();
            // A missing definition ends setup here: later slots are not spawned, the LoadingPanel
            // stays, and ReadyEvent is not raised.
            if (!HiddenObjectDefinition.Definitions.ContainsKey(slot.Item))
            {
                Debug.LogError("Could not find Hidden Object Defintion by name of " + slot.Item);
                return;
            }

            HiddenObjectDefinition definition = HiddenObjectDefinition.Definitions[slot.Item];

            string filename = definition.Filename;
            string thumbnail = definition.Thumbnail;
            if (m_isInCluebook)
            {
                // Cluebook mode shows the "-full" variant of the image and adds the base filename
                // to the cluebook's exclusion list.
                hiddenObjScript.Initialize(slot.Item, filename + "-full", thumbnail);
                m_cluebook.CluesToExclude.Add(filename);
            }
            else
            {
                hiddenObjScript.Initialize(slot.Item, filename, thumbnail);
            }


            hiddenObjScript.PageIndex = slot.PageIndex;
            m_hiddenObjects.Add(hiddenObjScript);

            // Thumbnails are paired by index, so m_thumbnails needs at least as many entries as
            // there are slots.
            m_thumbnails[i].SetHiddenObject(hiddenObjScript);
        }

        if(m_isInCluebook)
        {
            m_cluebook.UpdateDisplay();
        }
        // Turns the hint button on at level start unless HintButtonDisabled is set.
        OnHintButtonAvailable();
        PanelManager.Instance.RemovePanel("LoadingPanel");

        if (m_isInCluebook)
        {
            m_cameraDragDisabled = true;
            // Cluebook play starts on page 0, so only objects with PageIndex 0 are shown.
            ShowHiddenObjectsByPageIndex(0);
            
            m_clueBookButton.gameObject.SetActive(false);
            m_hintButton.gameObject.SetActive(false);
        }
        else
        {
            m_clueBookButton.gameObject.SetActive(true);
            m_hintButton.gameObject.SetActive(true);
        }


        // Raised last, once every hidden object and thumbnail is in place.
        if (ReadyEvent != null)
        {
            ReadyEvent();
        }
        
    }

    public GameImage CreateGameImage(string filename)
    {
        GameImage gameImage = GameImage.CreateImage(filename);

        RectTransform gameImageT = gameImage.GetComponent<RectTransform>();

        // A bottom-left pivot makes the image's position refer to its lower-left corner.
        gameImageT.pivot = new Vector2(0, 0);
        return gameImage;
    }

    public void OnHiddenObjectCluebookPageChange(int page)
    {
        ShowHiddenObjectsByPageIndex(page);
    }

    /// <summary>
    /// Hides the previous page's clue labels and then shows only the objects whose PageIndex
    /// matches. Each shown object is moved to the end of its sibling list so it draws on top. Any
    /// object on the page needs a CluebookLayout in the scene for the label lookup.
    /// </summary>
    public void ShowHiddenObjectsByPageIndex(int pageIndex)
    {
        CluebookLayout cluebookLayout = FindObjectOfType<CluebookLayout>();
        
        int numActivatedTextFields = m_activatedTextFields.Count;
        for (int i = 0; i < numActivatedTextFields; i++)
        {
            m_activatedTextFields[i].SetActive(false);
        }
        m_activatedTextFields = new List<GameObject>();

        int numLevelHiddenObjects = m_hiddenObjects.Count;
        for (int i = 0; i < numLevelHiddenObjects; i++)
        {
            HiddenObject hiddenObject = m_hiddenObjects[i];
            if (hiddenObject.PageIndex == pageIndex)
            {
                hiddenObject.gameObject.SetActive(true);
                hiddenObject.transform.SetAsLastSibling();
                Text clueText = cluebookLayout.GetClueTextFromLayoutPage(pageIndex, hiddenObject.ID);
				Debug.Log(hiddenObject.ID);
                
                Clue clue = CluebookManager.Instance.GetClueForIdFromAllChapters(hiddenObject.ID);
                
                // A label is filled with the clue's name only when both the layout text and the
                // clue exist. An object missing either is still shown, without a label.
                if (clueText != null && clue != null)
                {
                    clueText.gameObject.SetActive(true);
                    clueText.text = clue.Name;
                    m_activatedTextFields.Add(clueText.gameObject);
                }
            }
            else
            {
                hiddenObject.gameObject.SetActive(false);
            }
            
        }
    }

    /**
     * 
     * Recursively assign item to slots
     * The order of selecting slot is determinded by slotPrimeSearch
     * */
    private bool ChooseItemForSlotRecursive(List<Slot> slots, PrimeSearch slotPrimeSearch, List<string> chosenItemIDs)
    {
        // The deeper call receives this clone, so each level of the recursion takes its slot index
        // from the next step of the sequence.
        PrimeSearch slotPrimeSearchCopy = slotPrimeSearch.Clone();
        int slotIndex = slotPrimeSearchCopy.GetNext();

        Slot slot = slots[slotIndex];
        int numberOfAllowedItemForSlot = slot.AllowedItems.Count;


        PrimeSearch itemPrimeSearch = new PrimeSearch();
        itemPrimeSearch.Initialize(numberOfAllowedItemForSlot);

        // Cleared first, so a slot that no item fits is left with a null Item.
        slot.Item = null;

        for (int itemCounter = 0; itemCounter < numberOfAllowedItemForSlot; ++itemCounter)
        {
            int index = itemPrimeSearch.GetNext();
            string itemID = slot.AllowedItems[index];

            Debug.Log(slotIndex + ":" + itemCounter + ":" + itemID);

            // Skipping IDs already used keeps items distinct across slots. Example: slot A allows
            // {x, y} and slot B allows {x}. If A takes x, B finds nothing and returns false, so A
            // drops x and takes y, and B then takes x.
            if (!chosenItemIDs.Contains(itemID) )
            {// found item never used
                slot.Item = itemID;
                chosenItemIDs.Add(itemID);

                // Success when every slot has an item, since one ID is added per filled slot.
                if(chosenItemIDs.Count == slots.Count)
                {// final step, return true
                    return true;
                }

                // recursion step
                if(ChooseItemForSlotRecursive(slots,slotPrimeSearchCopy,chosenItemIDs))
                {
                    // in the recursion step, found a good combination
                    // return true
                    return true;
                }
                // if the recursion step down the tree fail, 
                // we will come here. 
                // return either true or try another item
                slot.Item = null;
                // Undoes this choice before trying the slot's next item, so chosenItemIDs matches
                // the slots assigned higher up the recursion.
                chosenItemIDs.Remove(itemID);
            }
        
        }
        // Reached when no unused item leads to a full assignment, including when the slot allows
        // no items.
        return false;
    }
    /**
     * 
     * CalculateListOfAllowedItemsForEachSlot
     * */
    private List<AllowedItem> GatherAllowedItems(List<Slot> slots)
    {
        // Holds one entry per distinct item ID, in the order items first appear across the slots.
        List<AllowedItem> ret = new List<AllowedItem>();
        
        Dictionary<string,AllowedItem> dictionary = new Dictionary<string, AllowedItem>();

        //collect list of items
        foreach (Slot slot in slots)
        {
            foreach (string itemName in slot.AllowedItems)
            {
                AllowedItem item;

                // The dictionary keeps an ID that several slots allow as a single entry.
                if (dictionary.ContainsKey(itemName))
                {
                    item = dictionary[itemName];
                }
                else
                {
                    item = new AllowedItem();
                    item.ID = itemName;
                    dictionary[itemName] = item;
                    ret.Add(item);
                }
                
                item.AvailableSlots.Add(slot);
            }
        }

        return ret;


    }
    private void AssignItemToLastSlot(List<Slot> slots)
    {
        List<AllowedItem> allowedItems = GatherAllowedItems(slots);
        
        // The comparison delegate
        Comparison<AllowedItem> compareByNumberOfAllowedItem = delegate(AllowedItem itemA, AllowedItem itemB)
        {
            if (itemA.AvailableSlots.Count > itemB.AvailableSlots.Count)
            {
                return 1;
            }
            if (itemA.AvailableSlots.Count < itemB.AvailableSlots.Count)
            {
                return -1;
            }
            return 0;
        };

        //sort items
        allowedItems.Sort(compareByNumberOfAllowedItem);
        //given sorted list, choose the item of the first list to be guarented that there is no identical item
        Slot lastSlot = slots[slots.Count - 1];
        string firstItemID = allowedItems[0].ID;
        lastSlot.Item = firstItemID;
        for (int i=1; i<slots.Count; i++)
        {
            slots[i].AllowedItems.Remove(firstItemID);
        }
    }

    public UnityEngine.Vector3 GetClampedBackgroundPosition(UnityEngine.Vector3 newPosition)
    {
        UnityEngine.Vector2 currentScale = m_mainTransform.localScale;
        // Half the overflow of the scaled background past the view on each axis. For a 2048x1536
        // background at scale 0.75 with a 4:3 screen, the view is 1024x768. That gives xBound 256
        // and yBound 192, so (300, -250) clamps to (256, -192).
        float xBound = .5f * (m_backgroundWidth * currentScale.x - BaseCameraHeight * m_aspectRatio);
        float yBound = .5f * (m_backgroundHeight * currentScale.y - BaseCameraHeight);
    
        if (newPosition.x > xBound)
        {
            newPosition.x = xBound;
        }
        else if (newPosition.x < -xBound)
        {
            newPosition.x = -xBound;
        }

        if (newPosition.y > yBound)
        {
            newPosition.y = yBound;
        }
        else if (newPosition.y < -yBound)
        {
            newPosition.y = -yBound;
        }

        return newPosition;
    }

    private void OnDisable()
    {
        // Cancels pending ShowRecapPanel and OnHintButtonAvailable invokes so they cannot fire on
        // a torn-down level.
        CancelInvoke();

        HiddenObject.FoundEvent -= OnHiddenObjectFound;
        PanelManager.OnPanelRemoved -= OnPanelRemoved;
        HiddenObjectCluebookPanel.PageChange -= OnHiddenObjectCluebookPageChange;
        GameStateManager.GamePause -= OnGamePause;
        GameStateManager.GameUnpause -= OnGameUnpause;
        // gotta destroy all of the hidden objects

        for (int i = m_hiddenObjects.Count - 1; i >= 0; i--)
        {
            Destroy(m_hiddenObjects[i].gameObject);
        }
        m_hiddenObjects.Clear();

        if (m_listItems != null)
        {
            foreach (KeyValuePair<string, GameImage> kvp in m_listItems)
            {
                Destroy(kvp.Value.gameObject);
            }
            m_listItems.Clear();
        }

        // Null when no level was built since the component started.
        if(m_backgroundTransform != null)
        {
            Destroy(m_backgroundTransform.gameObject);
        }

        if (m_mainTween != null)
        {
            m_mainTween.stop(false);
            m_mainTween = null;
        }

        m_popupTransform.DestroyAllChildren();

        // m_loadBatch stays null when OnEnable found no level file, so this check also covers that
        // case.
        if (m_loadBatch != null && m_loadBatch != string.Empty)
        {
            AssetManager.UnloadBatch(m_loadBatch);
        }
    }

    private void OnGamePause()
    {
        GameObjectAnimationUtil.PauseAllChildAnimations(transform);
    }

    private void OnGameUnpause()
    {
        GameObjectAnimationUtil.ResumeAllChildAnimations(transform);
    }

    private void OnOptionsButtonClicked()
	{
        // Stops Update from handling input while the options panel is open; OnPanelRemoved clears
        // this flag.
        m_isPaused = true;
        GameStateManager.Instance.Save();
		PanelManager.Instance.AddPanel("GameOptionsPanel");
	}

    private void OnHiddenObjectFound(HiddenObject hiddenObject)
    {
        // Clears the pending miss so the release that found the object is not counted by
        // OnMissedClickCatcherMouseUp.
        m_lastTapTime = 0f;
        m_missedCatcherMouseDown = false;

        GameObject burst = (GameObject) Instantiate(m_foundObjectBurstPrefab, Vector3.zero, Quaternion.identity);
        if (m_isInCluebook)
        {
            // In cluebook mode the burst takes the object's world position while parented to this
            // panel and is then moved under the front canvas. The z of -1 is set after
            // reparenting, in the canvas's local space, to put it in front.
            burst.transform.SetParent(transform);
            RectTransform hiddenObjectTransform = (RectTransform)hiddenObject.transform;
            Vector3 worldPosition = hiddenObjectTransform.position;
            burst.transform.position = worldPosition;
            burst.transform.SetParent(m_defaultFrontCanvas.transform);
            Vector3 localPosition = burst.transform.localPosition;
            localPosition.z = -1.0f;
            burst.transform.localPosition = localPosition;
        }
        else
        {
            burst.transform.SetParent(m_defaultFrontCanvas.transform);
            // The object's world position holds the background's zoom and scroll.
            burst.transform.position = hiddenObject.transform.position;
            Vector3 localPosition = burst.transform.localPosition;
            localPosition.z = -1.0f;
            burst.transform.localPosition = localPosition;
        }

        burst.transform.localScale = Vector3.one;
        
        CharmManager.Instance.SetCharmValue("CASE_STARTER",1);

        // Checked after every find, so the last find triggers the win.
        if (AreAllObjectsFound())
        {
            OnWin();
        }
    }

    private void ShowRecapPanel()
    {
        // Retries every second until the clue popup queue is idle, so the recap does not cover
        // pending popups.
        if (m_cluePopupQueue.IsBusy)
        {
            Invoke("ShowRecapPanel",1.0f);
            return;
        }
        List<HiddenObjectDefinition> definitions = new List<HiddenObjectDefinition>();
        foreach (HiddenObject hiddenObj in m_hiddenObjects)
        {
            definitions.Add(HiddenObjectDefinition.GetDefinition(hiddenObj.ID));
        }

        PanelManager.Instance.RemovePanel(gameObject);
        // Definitions are passed in m_hiddenObjects order, and this panel is removed before the
        // recap is shown.
        HiddenObjectRecapPanel.Display(definitions,3);
    }

    private bool AreAllObjectsFound()
    {
        // An empty object list counts as all found.
        int numObjects = m_hiddenObjects.Count;
        for (int i=0 ; i<numObjects; i++)
        {
            if (!m_hiddenObjects[i].IsFound)
            {
                return false;
            }
        }

        return true;
    }

    private void OnWin()
    {
        // The recap comes one second later, and disabling the options button blocks pausing in
        // between.
        Invoke("ShowRecapPanel",1.0f);
        m_optionsButton.enabled = false;
        // EAGLE_EYES is set only when the level was finished without pressing the hint button.
        if(!m_hintUsed)
        {
            CharmManager.Instance.SetCharmValue("EAGLE_EYES",1);
        }
        AudioManager.Instance.PlaySfx("sfx_fanfare_stinger_2");
    }

    private void Update()
    {
        if (m_isPaused)
        {
            return;
        }

        // Input is ignored while a hint tween moves the background, so a drag cannot fight the
        // tween.
        if (m_isScrollingToTarget)
        {
              return;
        }

        // Touch takes priority: the mouse path runs only on frames with no active touches.
        if (Input.touchCount > 0)
        {
            ProcessTouchInput();
        }
        else
        {
            ProcessMouseInput();
        }
    }

    private void ProcessTouchInput()
    {
        if (!m_cameraDragDisabled)
        {
            if (Input.touchCount > 0)
            {
                int touchCount = 0;
                m_touches[0] = null;
                m_touches[1] = null;
                // Only finger IDs 0 and 1 are considered. When finger 0 lifts and finger 1 stays,
                // neither branch below runs.
                for (int i = 0; i < Input.touchCount; i++)
                {
                    Touch t = Input.touches[i];
                    if (t.fingerId == 0)
                    {
                        touchCount++;
                        m_touches[0] = t;
                    }
                    else if (t.fingerId == 1)
                    {
                        touchCount++;
                        m_touches[1] = t;
                    }
                }

                if (touchCount > 0)
                {
                    if (touchCount == 2)
                    {
                        // scale camera
                        Touch touch0 = (Touch) m_touches[0];
                        Touch touch1 = (Touch) m_touches[1];

                        // When either finger lifts, the last position is reset to finger 0 so a
                        // following single-finger drag starts from there, with no jump.
                        if (touch0.phase == TouchPhase.Ended || touch0.phase == TouchPhase.Canceled ||
                            touch1.phase == TouchPhase.Ended || touch1.phase == TouchPhase.Canceled)
                        {
                            m_lastMousePosition = touch0.position;
                            return;
                        }

                        Vector2 prevTouch0Position = touch0.position - touch0.deltaPosition;
                        Vector2 prevTouch1Position = touch1.position - touch1.deltaPosition;

                        float prevDeltaMagnitude = (prevTouch0Position - prevTouch1Position).magnitude;
                        float currentDeltaMagnitude = (touch0.position - touch1.position).magnitude;

                        // Positive when the fingers spread apart, which zooms in. The clamp keeps
                        // the scale between m_zoomedOutScale and 1.
                        float delta = currentDeltaMagnitude - prevDeltaMagnitude;

                        float newScale = m_mainTransform.localScale.x;
                        newScale += delta = delta*ScaleSpeed;
                        newScale = Mathf.Clamp(newScale, m_zoomedOutScale, 1f);

                        MainScale = newScale;
                        // The clamp bounds depend on the scale, so the position is clamped again
                        // after zooming out.
                        m_mainTransform.anchoredPosition = GetClampedBackgroundPosition(m_mainTransform.anchoredPosition);
                    }
                    else if (m_touches[0] != null)
                    {
                        Touch touch = (Touch) m_touches[0];

                        if (touch.phase == TouchPhase.Began)
                        {
                            m_lastMousePosition = touch.position;
                        }
                        else if (touch.phase == TouchPhase.Moved)
                        {
                            Vector3 mouseScreenPosition = touch.position;
                            Vector3 delta = mouseScreenPosition - m_lastMousePosition;
                            // Converts screen pixels to reference units: on a 1536-pixel-tall
                            // screen a 20 px drag moves 10 units.
                            delta *= BaseCameraHeight/Screen.height;
                            
                            if(delta.magnitude > 1f)
                            {
                                m_lastTapTime = 0;
                            }

                            Vector3 newPosition = m_mainTransform.anchoredPosition;
                            newPosition += delta;

                            m_mainTransform.anchoredPosition = GetClampedBackgroundPosition(newPosition);

                            m_lastMousePosition = touch.position;

                            // A drag of more than 1 unit cancels the pending miss, so panning is
                            // not counted as a missed tap.
                            if (delta.magnitude > 1f)
                            {
                                m_missedCatcherMouseDown = false;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Mouse equivalent of the single-finger drag: the press stores the position, and each held
    /// frame pans by the scaled delta. There is no zoom here.
    /// </summary>
    private void ProcessMouseInput()
    {
        if (!m_cameraDragDisabled)
        {
            if (Input.GetMouseButtonDown(0))
            {
                m_lastMousePosition = Input.mousePosition;
            }
            else if (Input.GetMouseButton(0))
            {
                Vector3 mouseScreenPosition = Input.mousePosition;
                Vector3 delta = mouseScreenPosition - m_lastMousePosition;
                delta *= BaseCameraHeight/Screen.height;
                Vector3 newPosition = m_mainTransform.anchoredPosition;
                newPosition += delta;

                m_mainTransform.anchoredPosition = GetClampedBackgroundPosition(newPosition);

                m_lastMousePosition = Input.mousePosition;

                   if (delta.magnitude > 1f)
                {
                    m_missedCatcherMouseDown = false;
                }
            }
        }
    }

    private void LateUpdate()
    {
        // While the zooming flag is set, the position is clamped again after Update each frame.
        if (m_isZooming)
        {
            m_mainTransform.anchoredPosition = GetClampedBackgroundPosition(m_mainTransform.anchoredPosition);
        }
    }
	
	private void OnHintButtonPressed()
	{
        // Returning when all objects are found also makes the random search below sure to end,
        // since at least one object is still unfound.
        if (AreAllObjectsFound())
        {
            return;
        }
        m_hintButton.interactable = false;
        while (true)
        {
            int i = UnityEngine.Random.Range(0, m_hiddenObjects.Count);

            if (!m_hiddenObjects[i].IsFound)
            {
                Debug.Log("Hint: " + m_hiddenObjects[i].AssetName);
                m_hiddenObjects[i].PlayHintPulse();
                // Moves the main transform opposite to the object's scaled offset so the object
                // comes toward the view center. At scale 0.75, an object at (400, -100) gives
                // (-300, 75) before clamping.
                Vector3 targetPosition = m_hiddenObjects[i].transform.localPosition;
                targetPosition *= -MainScale;
                targetPosition = GetClampedBackgroundPosition(targetPosition);

                m_isScrollingToTarget = true;
                m_mainTween = m_mainTransform.ZKlocalPositionTo(targetPosition,.5f).setCompletionHandler(tw =>
                {
                    m_isScrollingToTarget = false;
                    m_mainTween = null;
                });

                m_mainTween.start();
                m_hintUsed = true;
                break;
            }
        }

        // Chapter indices are zero-based here, so the event label is one-based.
        GoogleAnalyticsV4.instance.LogEvent("Chapter " + (ChapterManager.Instance.SelectedChapterIndex + 1), "HOGs", "Hint", 1L);
        AudioManager.Instance.PlaySfx("ui_hint_button",.65f);

        // Ten seconds of cooldown, after which OnHintButtonAvailable re-enables the button unless
        // HintButtonDisabled is set.
        Invoke("OnHintButtonAvailable", 10f);
    }
    
    public void OnMissedClickCatcherMouseDown()
    {
        if (m_isPaused)
        {
            return;
        }
        // Marks a press on the background. A drag over 1 unit or finding an object clears it
        // before release.
        m_missedCatcherMouseDown = true;
    }

    public void OnMissedClickCatcherMouseUp()
    {
        if (!m_missedCatcherMouseDown)
        {
            return;
        }

        m_missedCatcherMouseDown = false;

        m_numMisses++;

        // Equality means the flash fires once, on the fifth miss. The count is reset on enable.
        if (m_numMisses == NumMissedToFlashHintButton)
        {
            FlashHintsButton();
        }
    }

    private void FlashHintsButton()
    {
        // Tweens the hint button image's color linearly for 0.25 s per leg, ping-ponging 10 times.
        m_hintButtonFlashTween = m_hintButton.image.ZKcolorTo(new Color(100f / 255f, 100f / 255f, 0), .25f)
                                       .setEaseType(EaseType.Linear)
                                       .setLoops(LoopType.PingPong, 10);
        m_hintButtonFlashTween.start();
    }
    
    private void OnHintButtonAvailable()
    {
        if (m_hintButtonDisabled)
        {
            return;
        }
        m_hintButton.interactable = true;
    }

    private void OnClueBookButtonPressed()
    {
        if (AreAllObjectsFound())
        {
            return;
        }
        // Pauses input while the cluebook panel is open; any panel removal reported through
        // OnPanelRemoved clears the pause.
        m_isPaused = true;
        CluebookPanel.ShowCluebookWithProgrammingDisabled();
    }

    private void OnPanelRemoved(GameObject removedPanel)
    {
        // Clears the pause for any removed panel, not only the one that set it.
        m_isPaused = false;
    }
}
