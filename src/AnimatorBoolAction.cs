/*
 * Sets a named bool parameter on an Animator found under the cutscene stage. Execute hands a
 * callback to the scene's actor named Delay along with the configured delay. Inside that callback
 * the target is looked up, the bool is set and Complete is called, so the lookup happens when the
 * callback runs, not when Execute is called.
 */
using System.Collections;
using UnityEngine;



using Prime31.ZestKit;


public class AnimatorBoolAction : CutsceneAction
{
    private string m_targetId;
    private string m_targetLayer;
    private float m_delay;
    private string m_bool;
    private bool m_value;

    public AnimatorBoolAction(Hashtable hashtable) : base(hashtable)
    {
        m_targetId   = hashtable.GetStringValue("target");
        m_targetLayer = hashtable.GetStringValue("targetLayer", string.Empty);
        m_delay      = hashtable.GetFloatValue("delay", 0.0f);
        m_bool       = hashtable.GetStringValue("bool");
        m_value      = hashtable.GetBoolValue("value", true);
    }

    public override void Execute(CutsceneScene scene)
    {
        base.Execute(scene);

        CutsceneActor delayActor = scene.GetActor("Delay");
        delayActor.DelayAction(m_delay, () =>
        {
            Transform target   = GetTarget(scene);
            Animator  animator = target.GetComponent<Animator>();
            animator.SetBool(m_bool, m_value);
            Complete();
        });
    }

    private Transform GetTarget(CutsceneScene scene)
    {
        // With a layer name the search is confined to that layer's subtree, so a target name
        // reused under other layers is not picked up.
        if (m_targetLayer != string.Empty )
        {
            Transform layer = scene.Stage.FindRecursive(m_targetLayer);
            return layer.FindRecursive(m_targetId);
        }

        return scene.Stage.FindRecursive(m_targetId);
    }
}
