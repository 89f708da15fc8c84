/*
 * Lists every command except None as a clickable icon and, on a click, has a character popup speak
 * that command's tutorial line. OnEnable subscribes to the static grid item click event, shows the
 * panel, builds the icons and pauses the game. OnDisable destroys the icons, unsubscribes and
 * unpauses, so each enable rebuilds the list. Clicks look up tutorial data from the programming
 * panel found during OnEnable.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The description panel
/// </summary>
public class ProgrammingCommandsPanel : AnimatedPopupPanel
{
    [SerializeField]
    private Button m_closeButton;

    [SerializeField]
    private GameObject m_gridItemPrefab;
    [SerializeField]
    private RectTransform m_iconContainer;
 
    private CharacterPopup m_characterPopup;
    private ProgrammingPanel m_programmingPanel;

    void Awake()
    {
        m_closeButton.onClick.AddListener(OnCloseButtonClicked);
    }

    void OnEnable()
    {
        PuppyCommandGridItem.Click += OnGridItemClick;

        m_programmingPanel = FindObjectOfType<ProgrammingPanel>();
        Show(false);
        UpdateDisplay();
        GameStateManager.Instance.FireGamePause();
    }

    void OnDisable()
    {
        m_iconContainer.DestroyAllChildrenImmediate();
        PuppyCommandGridItem.Click -= OnGridItemClick;
        GameStateManager.Instance.FireGameUnpause();
    }

    void OnGridItemClick(Command command)
    {
        CommandTutorialData tutorialData = m_programmingPanel.GetCommandTutorialData(command);

        // If the phone is visible, hide it (immediately)
        if(m_characterPopup != null && m_characterPopup.IsMovingOffScreen)
        {
            // Only a popup that is already moving off screen is dropped here, so a new one is
            // created below. A popup still on screen is kept and reused through SayLine.
            m_characterPopup.Skip();
            m_characterPopup.MoveCharacterOffScreen();
            m_characterPopup = null;
        }

        // Missing data logs a warning and shows nothing. This check comes after the discard above,
        // so a departing popup is cleared even then.
        if (tutorialData == null)
        {
            Debug.LogWarning("No tutorial data found for command " + command.ToString());
            return;
        }

        // If the phone is not visible, make it
        if (m_characterPopup == null)
        {
            m_characterPopup = CharacterPopup.CreatePopup(transform, Character.CharacterName.Nancy, tutorialData.StringId, tutorialData.VoClipName);
        }

        // If the phone exists(now that we know its moved off screen), say//play the new line
        else
        {
            m_characterPopup.SayLine(tutorialData.StringId, tutorialData.VoClipName);
        }
    }

    void UpdateDisplay()
    {
        string[] commandNames = System.Enum.GetNames(typeof(Command));

        for(int i = 0, n = commandNames.Length; i < n; i += 1)
        {
            // The index is cast straight to Command, so each icon gets the enum value equal to its
            // position among the names, for example index 2 gives (Command)2.
            Command command = (Command)i;

            // Ignore none
            if(command == Command.None) { continue; }

            // Create a new icon
            GameObject gridItem = (GameObject)Instantiate(m_gridItemPrefab, Vector3.zero, Quaternion.identity);
            gridItem.transform.SetParent(m_iconContainer);
            gridItem.transform.localPosition = Vector3.zero;
            gridItem.transform.localScale = Vector3.one;
            PuppyCommandGridItem gridItemCom = gridItem.GetComponent<PuppyCommandGridItem>();
            gridItemCom.SetCommand((Command)i);
        }
    }

    private void OnCloseButtonClicked()
    {
        Hide();
    }
}
