using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows and hides the panels under its canvas by name. Panels are reused objects that stay
/// inactive until added; adding activates a panel at once and brings it to the front.
/// </summary>
public class PanelManager : MonoBehaviour
{
	#region Private Vars
	private static PanelManager s_instance;

	private Dictionary<string, GameObject> m_keyPanels = new Dictionary<string, GameObject>();
	#endregion

	#region Public Properties
	public static event Action<GameObject> OnPanelRemoved;

	public static PanelManager Instance
	{
		get { return s_instance; }
	}
	#endregion

	#region Unity Methods
	private void Awake()
	{
		s_instance = this;
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// Finds a panel among the direct children, active or not, without activating it.
	/// </summary>
	public GameObject GetPanel(string panelName)
	{
		foreach (Transform child in transform)
		{
			if (child.name == panelName)
			{
				return child.gameObject;
			}
		}
		Debug.LogError("No panel named " + panelName);
		return null;
	}

	public GameObject AddPanel(string panelName)
	{
		return AddPanel(GetPanel(panelName));
	}

	public GameObject AddPanel(GameObject panel)
	{
		if (panel == null)
		{
			return null;
		}
		panel.transform.SetAsLastSibling();
		panel.SetActive(true);
		return panel;
	}

	public void RemovePanel(string panelName)
	{
		RemovePanel(GetPanel(panelName));
	}

	/// <summary>
	/// A panel that is not showing is left alone and raises no event.
	/// </summary>
	public void RemovePanel(GameObject panel)
	{
		if (panel == null || !panel.activeSelf)
		{
			return;
		}
		panel.SetActive(false);
		if (OnPanelRemoved != null)
		{
			OnPanelRemoved(panel);
		}
	}

	public void SwitchPanel(GameObject from, string toPanelName)
	{
		RemovePanel(from);
		AddPanel(toPanelName);
	}

	public void SwitchPanel(string fromPanelName, string toPanelName)
	{
		RemovePanel(fromPanelName);
		AddPanel(toPanelName);
	}

	public GameObject GetKeyPanel(string key)
	{
		GameObject panel;
		m_keyPanels.TryGetValue(key, out panel);
		return panel;
	}

	public void SetKeyPanel(string key, GameObject panel)
	{
		m_keyPanels[key] = panel;
	}
	#endregion
}
