using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Puppy training dress: tech pictures spread over the level's background while a training level
/// runs, removed with the spawner.
/// </summary>
public class PuppyProgrammingTechSpawner : MonoBehaviour
{
	#region Private Vars
	private const int TechCount = 6;
	private const int TechImageCount = 3;

	private List<GameObject> m_techObjects = new List<GameObject>();
	#endregion

	#region Unity Methods
	/// <summary>
	/// Evenly spaced along the background in the upper part, cycling through the tech pictures.
	/// </summary>
	private void Start()
	{
		ProgrammingPanel panel = GetComponent<ProgrammingPanel>();
		float spacing = panel.BackgroundWidth / TechCount;
		for (int i = 0; i < TechCount; i++)
		{
			Vector2 position = new Vector2(spacing * (i + 0.5f), panel.BackgroundHeight * (0.6f + 0.1f * (i % 3)));
			GameImage tech = panel.CreateGameImage("ppTech" + (i % TechImageCount), position, "Background");
			tech.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
			m_techObjects.Add(tech.gameObject);
		}
	}

	private void OnDestroy()
	{
		foreach (GameObject tech in m_techObjects)
		{
			if (tech != null)
			{
				Object.Destroy(tech);
			}
		}
	}
	#endregion
}
