/*
 * Fires a named trigger on an Animator found under the cutscene stage. As with the bool action,
 * the work runs in a callback given to the scene's Delay actor with the configured delay, and
 * Complete is called right after SetTrigger.
 */
using System.Collections;
using UnityEngine;



using Prime31.ZestKit;


public class AnimatorTriggerAction : CutsceneAction
{
    private string m_targetId;
    private string m_targetLayer;
    private float m_delay;
    private string m_trigger;

    public AnimatorTriggerAction(Hashtable hashtable) : base(hashtable)
    {
        m_targetId    = hashtable.GetStringValue("target");
        m_targetLayer = hashtable.GetStringValue("targetLayer", string.Empty);
        m_delay       = hashtable.GetFloatValue("delay", 0.0f);
        m_trigger     = hashtable.GetStringValue("trigger");
    }

    public override void Execute(CutsceneScene scene)
    {
        base.Execute(scene);

        CutsceneActor delayActor = scene.GetActor("Delay");
        delayActor.DelayAction(m_delay, () =>
        {
            Transform target     = GetTarget(scene);
            Animator  animator   = target.GetComponent<Animator>();
            animator.SetTrigger(m_trigger);
            Complete();
        });
    }

    /// <summary>
    /// A non-empty targetLayer first finds that layer, then searches only beneath it; otherwise the
    /// whole stage is searched.
    /// </summary>
    private Transform GetTarget(CutsceneScene scene)
    {
        if (m_targetLayer != string.Empty)
        {
            Transform layer = scene.Stage.FindRecursive(m_targetLayer);
            return layer.FindRecursive(m_targetId);
        }

        return scene.Stage.FindRecursive(m_targetId);
    }
}
