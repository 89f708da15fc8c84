using System.Collections;
using System.Collections.Generic;

/// <summary>
/// "New" badges by dotted id. An id such as "puppyTrainingLevelUnlocked" exists while any
/// "puppyTrainingLevelUnlocked.*" alert does.
/// </summary>
public class AlertManager
{
	private static AlertManager s_instance;

	private List<string> m_alerts = new List<string>();

	public static AlertManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new AlertManager();
			}
			return s_instance;
		}
	}

	public bool AlertExists(string alertId)
	{
		foreach (string alert in m_alerts)
		{
			if (alert == alertId || alert.StartsWith(alertId + "."))
			{
				return true;
			}
		}
		return false;
	}

	public void RegisterAlert(string alertId)
	{
		if (!m_alerts.Contains(alertId))
		{
			m_alerts.Add(alertId);
		}
	}

	/// <summary>
	/// With save set, the removal is written to the save file at once.
	/// </summary>
	public void RemoveAlert(string alertId, bool save)
	{
		m_alerts.Remove(alertId);
		if (save)
		{
			GameStateManager.Instance.Save();
		}
	}

	public ArrayList WriteToArrayList()
	{
		return new ArrayList(m_alerts);
	}

	public void ReadFromArrayList(ArrayList alerts)
	{
		m_alerts.Clear();
		foreach (object alert in alerts)
		{
			m_alerts.Add(alert.ToString());
		}
	}

	public void ClearSaveData()
	{
		m_alerts.Clear();
	}
}
