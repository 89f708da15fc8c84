/*
 * Slides a cutscene actor off screen to the left or right. Execute sets the pose, keeps the
 * actor's current local y and z, and tweens only x to 250 units past half the screen width over
 * the configured duration, then calls Complete.
 */
using Prime31.ZestKit;
using System;
using System.Collections;
using UnityEngine;

public class ActorExitAction : CutsceneAction
{
    private ActorEntranceAction.EntrancePosition m_position;
    private string m_pose;
    /// <summary>
    /// Kept when the hashtable has no duration key.
    /// </summary>
    private float m_duration = 1.0f;

    public ActorExitAction(Hashtable hashtable) : base(hashtable)
    {
        if(hashtable.ContainsKey("pose"))
            m_pose = hashtable["pose"].ToString();

        m_position = (ActorEntranceAction.EntrancePosition)Enum.Parse(typeof(ActorEntranceAction.EntrancePosition), hashtable["position"].ToString());

        if (hashtable.ContainsKey("duration"))
            m_duration = float.Parse(hashtable["duration"].ToString());
    }

    public ActorEntranceAction.EntrancePosition Position
    {
        get { return m_position; }
    }

    public override void Execute(CutsceneScene scene)
    {
        base.Execute(scene);

        CutsceneActor actor = scene.GetActor(m_actor);
        actor.SetPose(m_pose, 0.0f);

        Transform actorTransform = actor.transform;

        float screenWidth = Screen.width;
        // The exit point uses Screen.width, not the stage rect: at 1024 pixels, Left targets -762
        // and Right 762.
        float exitPosX = (m_position == ActorEntranceAction.EntrancePosition.Left) ? -screenWidth / 2 - 250 : screenWidth / 2 + 250;

        Vector3 targetPosition = actorTransform.localPosition;
        targetPosition.x = exitPosX;

        actorTransform
            .ZKlocalPositionTo(targetPosition, m_duration)
            .setEaseType(EaseType.ExpoOut)
            .setCompletionHandler((tw) =>
            {
                Complete();
            })
            .start();
    }
}
