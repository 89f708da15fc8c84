using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Where clues sit in the clue book. Each child is a layout page, in running page order
/// (4 * chapter + page - 1); a page holds one anchor per clue, named by the clue id, whose first
/// child is the Text that shows the clue's name.
/// </summary>
public class CluebookLayout : MonoBehaviour
{
	public Transform GetClueTransformFromLayoutPage(int layoutPageIndex, string clueId)
	{
		if (layoutPageIndex < 0 || layoutPageIndex >= transform.childCount)
		{
			return null;
		}
		return transform.GetChild(layoutPageIndex).Find(clueId);
	}

	public Text GetClueTextFromLayoutPage(int layoutPageIndex, string clueId)
	{
		Transform clueTransform = GetClueTransformFromLayoutPage(layoutPageIndex, clueId);
		if (clueTransform == null || clueTransform.childCount == 0)
		{
			return null;
		}
		return clueTransform.GetChild(0).GetComponent<Text>();
	}

	public Transform GetClueTransformFromAllLayoutPages(string clueId)
	{
		for (int i = 0, count = transform.childCount; i < count; i++)
		{
			Transform clueTransform = transform.GetChild(i).Find(clueId);
			if (clueTransform != null)
			{
				return clueTransform;
			}
		}
		return null;
	}
}
