using System;
using System.Collections;

/// <summary>
/// Shows the actor's story icon and a line in the cutscene's dialogue box, then waits for the
/// advance button.
/// </summary>
public class DialogueAction : CutsceneAction
{
	private string m_textId;
	private string m_iconSuffix;
	private StoryDialogueBox m_dialogueBox;

	public DialogueAction(Hashtable hashtable) : base(hashtable)
	{
		m_textId     = hashtable.GetStringValue("text");
		m_iconSuffix = hashtable.GetStringValue("icon", string.Empty);
	}

	public override void Execute(CutsceneScene scene)
	{
		base.Execute(scene);

		m_dialogueBox = scene.DialogueBox;

		// The actor is a character name, e.g. "Nancy", whose current outfit picks the icon.
		Character.CharacterName characterName = (Character.CharacterName)Enum.Parse(typeof(Character.CharacterName), m_actor);
		m_dialogueBox.SetCharacterIcon(characterName, m_iconSuffix);
		m_dialogueBox.SetText(GameUtils.ReplaceGameValuesInString(Strings.Get(m_textId)));
		m_dialogueBox.SetAdvanceButtonListener(OnAdvanceButtonClicked);
		m_dialogueBox.SetAdvanceButtonActive(true);
	}

	private void OnAdvanceButtonClicked()
	{
		m_dialogueBox.SetAdvanceButtonActive(false);
		Complete();
	}

	public override void Skip()
	{
		base.Skip();

		m_dialogueBox.SetAdvanceButtonActive(false);
	}
}
