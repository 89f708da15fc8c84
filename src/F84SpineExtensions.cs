/*
 * Makes a named attachment visible on every skeleton slot whose skin holds an attachment with that
 * name. The skeleton's current skin is used, falling back to the default skin.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;

public static class F84SpineExtensions {
	public static void ShowSpineAttachment(this SkeletonAnimator skeletonAnimator, string attachmentName)
	{
		Spine.Skin skin = skeletonAnimator.skeleton.Skin;
		if (skin == null)
		{
			skin = skeletonAnimator.skeletonDataAsset.GetSkeletonData(true).DefaultSkin;	
		}
		
		for (int i = 0, n = skeletonAnimator.skeleton.Slots.Count; i < n; i++)
		{
			Spine.Slot slot = skeletonAnimator.skeleton.Slots.Items[i];
			
			List<Spine.Attachment> attachments = new List<Attachment>();
			// Slot index i is passed as the slot index, so attachments are collected per slot from
			// the chosen skin.
			skin.FindAttachmentsForSlot(i, attachments);
			for (int j = 0; j < attachments.Count; j++)
			{
				Spine.Attachment attachment = attachments[j];
				if (attachment.Name == attachmentName)
				{
					skeletonAnimator.skeleton.SetAttachment(slot.Data.Name, attachment.Name);
				}
			}
		}
	}
}
