/*
 * Extends the sound options panel with exit, email and charms buttons for use during a game. Each
 * button removes this panel first. Exit unpauses the game and then, inside a transition, tears
 * down every gameplay panel and picks a menu. Email passes through an age gate, and charms opens
 * the charms panel with a flag set so it knows play is to be resumed.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOptionsPanel : SoundOptionsPanel {

    [SerializeField] private Button m_exitButton;
    [SerializeField] private Button m_emailButton;
    [SerializeField] private Button m_charmsButton;

    protected override void Awake()
    {
        base.Awake();

        m_exitButton.onClick.AddListener(() => OnExitButtonClicked());
        m_emailButton.onClick.AddListener(() => OnEmailButtonClicked());
        m_charmsButton.onClick.AddListener(() => OnCharmsButtonClicked());
    }

    private void OnExitButtonClicked()
    {
        VoManager.Instance.StopAllVo();
        
        // The panel is removed and the game unpaused before the transition. The panel teardown
        // happens inside the transition callback.
        PanelManager.Instance.RemovePanel(gameObject);
        GameStateManager.Instance.FireGameUnpause();
        TransitionPanel.DoTransition(delegate()
            {
                PanelManager.Instance.RemovePanel("DressUpPanel");
                PanelManager.Instance.RemovePanel("DressUpRecapPanel");
                PanelManager.Instance.RemovePanel("HiddenObjectPanel");
                PanelManager.Instance.RemovePanel("ProgrammingPanel");

				// A TutorialLevel other than -1 sends the player to chapter select with the
				// cluebook opened on its programming tab. Otherwise the player goes to page
				// select.
				if (ProgrammingPanel.TutorialLevel != -1) {
					PanelManager.Instance.AddPanel("ChapterSelectPanel");
					
					CluebookPanel.ShowCluebookAtProgrammingTab();
				} else {
					PanelManager.Instance.AddPanel("PageSelectPanel");
				}
            });
    }

    private void OnEmailButtonClicked()
    {
        PanelManager.Instance.RemovePanel(gameObject);

        // If the age gate passes, the email panel opens. If it fails, this panel is added back so
        // the player is not left without a menu.
        AgeGatePanel.Show(delegate
        {
            PanelManager.Instance.AddPanel("EmailPanel");
        }, delegate
        {
            PanelManager.Instance.AddPanel(gameObject);
        });
    }

    private void OnCharmsButtonClicked()
    {
        PanelManager.Instance.RemovePanel(gameObject);
        PanelManager.Instance.AddPanel("CharmsPanel");

		// FindObjectOfType only finds active objects, so this relies on AddPanel having activated
		// the charms panel on the line before.
		CharmsPanel charmsPanel = FindObjectOfType<CharmsPanel>();
        charmsPanel.ReturningToGameplay = true;
    }
}
