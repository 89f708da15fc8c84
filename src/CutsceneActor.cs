using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A cutscene character or helper under the stage. Its first child is its picture, which a pose
/// can swap; the "Delay" actor only runs timers.
/// </summary>
public class CutsceneActor : MonoBehaviour
{
	private Dictionary<string, string> m_poseImages = new Dictionary<string, string>();
	private string m_pose;

	public void AddPose(string pose, string imageName)
	{
		m_poseImages[pose] = imageName;
	}

	/// <summary>
	/// A null pose keeps the current one; a pose without its own image keeps the picture.
	/// Every action passes a time of 0, so the pose changes at once.
	/// </summary>
	public void SetPose(string pose, float time)
	{
		if (pose == null || pose == m_pose)
		{
			return;
		}
		m_pose = pose;

		string imageName;
		GameImage image = GetComponentInChildren<GameImage>();
		if (image != null && m_poseImages.TryGetValue(pose, out imageName))
		{
			image.LoadTexture(imageName);
		}
	}

	public void DelayAction(float delaySeconds, Action callback)
	{
		StartCoroutine(DelayRoutine(delaySeconds, callback));
	}

	private IEnumerator DelayRoutine(float delaySeconds, Action callback)
	{
		yield return new WaitForSeconds(delaySeconds);
		callback();
	}

	/// <summary>
	/// Pictures face right, so an actor entering from the right is flipped to face the centre.
	/// </summary>
	public float GetScaleForDirection(ActorEntranceAction.EntrancePosition side)
	{
		return side == ActorEntranceAction.EntrancePosition.Left ? 1.0f : -1.0f;
	}
}
