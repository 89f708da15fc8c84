/// <summary>
/// A grid-placed object carrying a grid position and a hashtable of metadata. On start it adds an
/// activate icon at a configurable offset unless that is turned off. OnActivate and OnEnterCell are
/// empty virtual hooks for subclasses.
/// </summary>
public class DynamicCommandObject : UnityEngine.MonoBehaviour {
    [UnityEngine.SerializeField]
    private UnityEngine.Vector3 m_iconOffset;
    private System.Collections.Hashtable m_metaData;
    private UnityEngine.Vector2 m_gridPosition;
    private UnityEngine.GameObject m_activateIcon;
    [UnityEngine.SerializeField]
    private bool m_hasActivateIcon = true;

    public UnityEngine.Vector2 GridPosition {
        get { return m_gridPosition; }
        set { m_gridPosition = value; }
    }
    public System.Collections.Hashtable MetaData {
        get { return m_metaData; }
        set { m_metaData = value; }
    }

    public virtual void Start() {
        // Objects with the icon turned off never create one, so m_activateIcon stays null for
        // them.
        if (!m_hasActivateIcon) {
            return;
        }
        m_activateIcon = GameImage.CreateImage("ppActivate").gameObject;
        m_activateIcon.transform.SetParent(transform);
        UnityEngine.RectTransform iconRect = m_activateIcon.GetComponent<UnityEngine.RectTransform>();
        iconRect.anchoredPosition3D = m_iconOffset;
        m_activateIcon.transform.localScale = UnityEngine.Vector3.one;
    }

    public virtual void OnActivate() {
    }

    public virtual void OnEnterCell() {
    }
}
