/*
 * Completes when the player clicks a named button on the stage. Execute finds the button and
 * subscribes; the first click calls Complete and unsubscribes, so later clicks do nothing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;



public class ClickButtonAction : CutsceneAction
{
    private string m_buttonName;
    private Button m_button;

    public ClickButtonAction(Hashtable hashtable) : base(hashtable)
    {
        m_buttonName = hashtable.GetStringValue("button");
    }

    public override void Execute(CutsceneScene scene)
    {
        base.Execute(scene);

        Transform buttonTransform = scene.Stage.FindRecursive(m_buttonName);
        m_button = buttonTransform.GetComponent<Button>();
        m_button.onClick.AddListener(OnButtonClicked);
    }

    private void OnButtonClicked()
    {
        Complete();
        m_button.onClick.RemoveListener(OnButtonClicked);
    }

    public override void Skip()
    {
        base.Skip();

        // Skip also unsubscribes, so a later click cannot complete an action that was already
        // skipped.
        m_button.onClick.RemoveListener(OnButtonClicked);
    }
}
