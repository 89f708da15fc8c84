/*
 * Slides a cutscene actor onto the stage from the left or right edge. The constructor reads pose,
 * side, offsets, delay and an optional layer from a hashtable. Execute sets the pose, may move the
 * actor into a layer, places it just past the chosen stage edge and tweens it to that edge plus
 * the offset. Complete is called only when the tween finishes.
 */
using Prime31.ZestKit;
using System;
using System.Collections;
using UnityEngine;



public class ActorEntranceAction : CutsceneAction
{
    public enum EntrancePosition
    {
        Left = 0,
        Right = 1
    }

    private EntrancePosition m_position;
    private Vector2 m_offset;
    protected string m_pose;
    private string m_layerName;
    private float m_delay;

    public ActorEntranceAction(Hashtable hashtable) : base(hashtable)
    {
        m_pose       = hashtable.GetStringValue("pose");
        // Enum.Parse accepts either the name (Left, Right) or its number; any other value throws.
        m_position   = (EntrancePosition)Enum.Parse(typeof(EntrancePosition), hashtable["position"].ToString());
        m_offset     = Vector2.zero;
        m_offset.x   = hashtable.GetFloatValue("offsetX", 0.0f);
        m_offset.y   = hashtable.GetFloatValue("offsetY", 0.0f);
        m_delay      = hashtable.GetFloatValue("delay", 0.0f);
        m_layerName  = hashtable.GetStringValue("layer", string.Empty);
    }

    public EntrancePosition Position
    {
        get { return m_position; }
    }

    public string Pose
    {
        get { return m_pose; }
    }

    public override void Execute(CutsceneScene scene)
    {
        base.Execute(scene);

        CutsceneActor actor = scene.GetActor(m_actor);
        actor.SetPose(m_pose, 0.0f);

        Transform actorTransform = actor.transform;

        if (m_layerName != string.Empty)
        {
            // Assigning parent keeps the world scale by changing localScale, so it is reset to one
            // to take on the layer's own scale.
            actorTransform.parent = scene.GetLayer(m_layerName);
            actorTransform.localScale = Vector3.one;
        }

		float stageWidth = scene.Stage.rect.width;
        // The start is 150 units past half the width: on a stage 800 wide, Left starts at -550 and
        // Right at 550.
        float startingPosX = (m_position == EntrancePosition.Left) ? -(stageWidth / 2f + 150f) : stageWidth / 2f + 150;
        actorTransform.localPosition = new Vector3(startingPosX, 0.0f, 0.0f);
        actor.transform.GetChild(0).localScale = new Vector3(actor.GetScaleForDirection(m_position), 1.0f, 1.0f);

        if (m_actor != "Nancy" && m_actor != "Bess" && m_actor != "George")
            actor.transform.localScale = Vector3.one * .75f;

        Vector3 targetPosition = Vector3.zero;
        // The target sits on the edge itself, so that 800-wide stage ends at -400 or 400 before
        // the offset is added.
        targetPosition.x = (m_position == EntrancePosition.Left) ? -stageWidth / 2 : stageWidth / 2;
        targetPosition.x += m_offset.x;
        targetPosition.y += m_offset.y;

        actorTransform
            .ZKlocalPositionTo(targetPosition, .3f)
            .setDelay(m_delay)
            .setEaseType(EaseType.ExpoOut)
            .setCompletionHandler((tw) => 
            {
                Complete();
            })
            .start();
    }
}
