using UnityEngine;

/// <summary>
/// The scene object references are not serialized, so after deserialization the star and cell
/// objects are null until they are set again.
/// </summary>
[System.Serializable]
/// <summary>
/// A hold class for data relevant to a cell in the game board
/// </summary>
public class Cell
{
    [SerializeField]
    private CellType m_cellType;
    [SerializeField]
    private IntVector2 m_position;
    [SerializeField]
    private string m_tutorialID;
    [SerializeField]
    private bool m_hasGoal;
    [SerializeField]
    private bool m_spawnsStar;
    private GameObject m_starObject;
    [SerializeField]
    private string m_layerSwitch;
    [SerializeField]
    private string m_cellGameObjectName;
    private GameObject m_cellGameObject;

    /// <summary>
    /// Constuctor for the Cell class
    /// </summary>
    /// <param name="cellType"></param> The cell's type
    /// <param name="position"></param> The cell's position
    /// <param name="tutorialID"></param> The cell's assosiated tutorial ID
    /// <param name="hasGoal"></param> Whether or not the cell has a goal
    public Cell(CellType cellType, IntVector2 position, string tutorialID, bool hasGoal, GameObject starObject, string layerSwitch, GameObject cellGameObject)
    {
        m_cellType = cellType;
        m_position = position;
        m_tutorialID = tutorialID;
        m_hasGoal = hasGoal;
        m_starObject = starObject;
        m_layerSwitch = layerSwitch;
        m_cellGameObject = cellGameObject;
    }

    /// <summary>
    /// Cell type
    /// </summary>
    public CellType CellType
    {
        get { return m_cellType; }
        set { m_cellType = value; }
    }

    /// <summary>
    /// The cell's position
    /// </summary>
    public IntVector2 Position
    {
        get { return m_position; }
    }

    /// <summary>
    /// The cell's assosiated tutorial ID
    /// </summary>
    public string TutorialID
    {
        get { return m_tutorialID; }
    }

    /// <summary>
    /// Whether or not the cell has a goal
    /// </summary>
    public bool HasGoal
    {
        get { return m_hasGoal; }
    }

    /// <summary>
    /// Whether or not this cell has a star
    /// </summary>
    public bool HasStar
    {
        // Returns true only while a star object is attached. A star that has been destroyed
        // compares equal to null in Unity, so this becomes false after CollectStar.
        get { return m_starObject != null; }
    }

    /// <summary>
    /// Whether or not the cell has a layer switch
    /// </summary>
    public bool HasLayerSwitch
    {
        // A null m_layerSwitch counts as having a switch, since only the empty string is treated
        // as none.
        get { return m_layerSwitch != string.Empty; }
    }

    /// <summary>
    /// Get/Set SpawnsStar
    /// </summary>
    public bool SpawnsStar
    {
        get { return m_spawnsStar; }
        set { m_spawnsStar = value; }
    }

    /// <summary>
    /// The layer switch attached to this cell
    /// </summary>
    public string LayerSwitch
    {
        get { return m_layerSwitch; }
    }

    /// <summary>
    /// This cell's game object (icon)
    /// </summary>
    public GameObject CellGameObject
    {
        get { return m_cellGameObject; }
        set { m_cellGameObject = value; }
    }
    
    /// <summary>
    /// This cells star object
    /// </summary>
    public GameObject StarObject
    {
        get { return m_starObject; }
    }

    /// <summary>
    /// the name of the cells game object
    /// </summary>
    public string CellGameObjectName
    {
        get { return m_cellGameObjectName; }
        set { m_cellGameObjectName = value; }
    }

    /// <summary>
    /// Collect this cell's star: play the collection sound and destroy the star object
    /// </summary>
    public void CollectStar()
    {
        AudioManager.Instance.PlaySfx("ui_star_earned_1");
        // m_starObject is not cleared here, but HasStar still becomes false because of how Unity
        // compares destroyed objects to null.
        GameObject.Destroy(m_starObject);
    }

    /// <summary>
    /// return if the cell is occupied by puppy or not
    /// </summary>
    /// <returns>if the cell is occupied</returns>
    public bool IsOccupied()
    {
        // Only Block, Kickable and Pushable cells block the puppy. All other cell types count as
        // free.
        if (m_cellType == CellType.Block || m_cellType == CellType.Kickable || m_cellType == CellType.Pushable)
        {
            return true;
        }
        else
            return false;
    }
}
