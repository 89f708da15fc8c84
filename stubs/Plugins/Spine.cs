// Stand-in for the Spine runtime (spine-csharp / spine-unity): the skeleton model the scripts use, nothing drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
	public class ExposedList<T>
	{
		public T[] Items = new T[4];
		public int Count;

		public void Add(T item)
		{
			if (Count == Items.Length)
			{
				System.Array.Resize(ref Items, Count * 2);
			}
			Items[Count++] = item;
		}
	}

	public class Attachment
	{
		public Attachment(string name) { Name = name; }
		public string Name { get; private set; }
	}

	public class SlotData
	{
		public SlotData(string name) { Name = name; }
		public string Name { get; private set; }
	}

	public class Slot
	{
		public Slot(SlotData data) { Data = data; }
		public SlotData Data { get; private set; }
		public Attachment Attachment { get; set; }
	}

	/// <summary>Attachments by slot index.</summary>
	public class Skin
	{
		private readonly Dictionary<int, List<Attachment>> m_attachments = new Dictionary<int, List<Attachment>>();

		public void AddAttachment(int slotIndex, Attachment attachment)
		{
			if (!m_attachments.ContainsKey(slotIndex))
			{
				m_attachments[slotIndex] = new List<Attachment>();
			}
			m_attachments[slotIndex].Add(attachment);
		}

		public void FindAttachmentsForSlot(int slotIndex, List<Attachment> attachments)
		{
			List<Attachment> found;
			if (m_attachments.TryGetValue(slotIndex, out found))
			{
				attachments.AddRange(found);
			}
		}
	}

	public class SkeletonData
	{
		public readonly ExposedList<SlotData> Slots = new ExposedList<SlotData>();
		public Skin DefaultSkin { get; set; }
	}

	public class Skeleton
	{
		public Skeleton(SkeletonData data)
		{
			Data = data;
			Slots = new ExposedList<Slot>();
			for (int i = 0; i < data.Slots.Count; i++)
			{
				// Each slot starts with no attachment in this stub; in Spine a new slot takes the
				// attachment named in its slot data as its setup pose.
				Slots.Add(new Slot(data.Slots.Items[i]));
			}
		}

		public SkeletonData Data { get; private set; }
		public ExposedList<Slot> Slots { get; private set; }
		public Skin Skin { get; set; }

		/// <summary>Puts the named attachment of the current skin (else the default skin) on the named slot; null clears it.</summary>
		public void SetAttachment(string slotName, string attachmentName)
		{
			for (int i = 0; i < Slots.Count; i++)
			{
				Slot slot = Slots.Items[i];
				if (slot.Data.Name != slotName)
				{
					continue;
				}
				if (attachmentName == null)
				{
					slot.Attachment = null;
					return;
				}
				List<Attachment> attachments = new List<Attachment>();
				(Skin ?? Data.DefaultSkin).FindAttachmentsForSlot(i, attachments);
				slot.Attachment = attachments.Find(a => a.Name == attachmentName);
				if (slot.Attachment == null)
				{
					throw new System.Exception("Attachment not found: " + attachmentName + ", for slot: " + slotName);
				}
				return;
			}
			throw new System.Exception("Slot not found: " + slotName);
		}
	}

	public class SkeletonDataAsset
	{
		public SkeletonData skeletonData = new SkeletonData();

		/// <summary>
		/// The quiet flag is ignored and the field is returned as it stands, never read from a
		/// skeleton file; spine-unity builds the data from the asset's skeleton file and can give
		/// null when that fails.
		/// </summary>
		public SkeletonData GetSkeletonData(bool quiet)
		{
			return skeletonData;
		}
	}

	/// <summary>Builds its skeleton from its data asset on Awake.</summary>
	public class SkeletonAnimator : MonoBehaviour
	{
		public SkeletonDataAsset skeletonDataAsset;
		public Skeleton skeleton;

		private void Awake()
		{
			if (skeleton == null && skeletonDataAsset != null)
			{
				skeleton = new Skeleton(skeletonDataAsset.GetSkeletonData(false));
			}
		}
	}
}
