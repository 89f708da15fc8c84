/*
 * Shows a two-button confirmation popup through the panel manager and runs the caller's action for
 * whichever button is pressed. Display creates the panel and passes the texts and actions to
 * SetValues. Awake wires both buttons to handlers that run the stored action, if any, and then
 * remove the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// A generic popup panel
/// </summary>
public class PopupPanel : MonoBehaviour
{
    [SerializeField]
    private Button m_yesButton;
    [SerializeField]
    private Button m_noButton;
    [SerializeField]
    private Text m_headerText;
    [SerializeField]
    private Text m_bodyText;
    [SerializeField]
    private Text m_yesText;
    [SerializeField]
    private Text m_noText;

    private Action m_onYes;
    private Action m_onNo;

    /// <summary>
    /// onNo may be left null, and the No button then only closes the panel.
    /// </summary>
    public static void Display(string header, string body, string yes, string no, Action onYes, Action onNo = null)
    {
        PopupPanel panel = PanelManager.Instance.AddPanel("PopupPanel").GetComponent<PopupPanel>();
        panel.SetValues(header, body, yes, no, onYes, onNo);
    }

    public void SetValues(string header, string body, string yes, string no, Action onYes, Action onNo = null)
    {
        m_headerText.text = header;
        m_bodyText.text = body;
        m_yesText.text = yes;
        m_noText.text = no;
        m_onYes = onYes;
        m_onNo = onNo;
    }

    void Awake()
    {
        m_yesButton.onClick.AddListener(() => { OnYesButtonClicked(); });
        m_noButton.onClick.AddListener(() => { OnNoButtonClicked(); });
    }

    void OnYesButtonClicked()
    {
        // The action runs before the panel is removed, and a null action is skipped, so the panel
        // closes either way.
        if (m_onYes != null) { m_onYes(); }
        PanelManager.Instance.RemovePanel(this.gameObject);
    }

    void OnNoButtonClicked()
    {
        if (m_onNo != null) { m_onNo(); }
        PanelManager.Instance.RemovePanel(this.gameObject);
    }
}
