using System.Collections;

/// <summary>
/// One step of a cutscene, built from the attributes of its action element. An action is finished
/// only when it calls Complete; a skipped or finished action ignores later Complete calls.
/// </summary>
public class CutsceneAction
{
	protected string m_actor;

	// Set by the owning Cutscene, which starts the next action from it.
	public System.Action OnActionComplete;

	private bool m_running;

	public CutsceneAction(Hashtable hashtable)
	{
		m_actor = hashtable.GetStringValue("actor", string.Empty);
	}

	public virtual void Execute(CutsceneScene scene)
	{
		m_running = true;
	}

	public virtual void Skip()
	{
		m_running = false;
	}

	protected void Complete()
	{
		if (!m_running)
		{
			return;
		}
		m_running = false;

		if (OnActionComplete != null)
		{
			OnActionComplete();
		}
	}
}
