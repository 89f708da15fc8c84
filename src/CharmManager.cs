/*
 * Keeps a float per charm id and converts it to and from a save hashtable. Every listed id is
 * seeded at 0 on creation and again on clearing.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Progress value of each charm, by charm id.
/// </summary>
public class CharmManager
{
	private static readonly string[] s_charmIds = {
		"SNAP_SHOT_ARTIST", "LOOP", "CASE_STARTER", "EAGLE_EYES", "DISGUISE_MASTER", "TEAM_PLAYER",
		"TRACKER", "SUPER_DETECTIVE", "MEGA_STAR_CODER", "STAR_CODER", "SUPER_STAR_CODER"
	};

	private static CharmManager s_instance;

	private Dictionary<string, float> m_charms = new Dictionary<string, float>();

	public CharmManager()
	{
		ClearSaveData();
	}

	public static CharmManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new CharmManager();
			}
			return s_instance;
		}
	}

	public Dictionary<string, float> Charms
	{
		get { return m_charms; }
	}

	/// <summary>
	/// Setting the same value again changes nothing.
	/// </summary>
	public void SetCharmValue(string charmId, float value)
	{
		m_charms[charmId] = value;
	}

	public void IncrementCharmValue(string charmId, float amount)
	{
		float value;
		// TryGetValue leaves value at 0 for an unknown id, so the first increment stores just the
		// amount. A value of 2 incremented by 1 becomes 3.
		m_charms.TryGetValue(charmId, out value);
		m_charms[charmId] = value + amount;
	}

	public Hashtable WriteToHashtable()
	{
		Hashtable result = new Hashtable();
		foreach (KeyValuePair<string, float> charm in m_charms)
		{
			result[charm.Key] = charm.Value;
		}
		return result;
	}

	public void ReadFromHashtable(Hashtable hashtable)
	{
		foreach (DictionaryEntry entry in hashtable)
		{
			// Only keys in the save are set, so seeded ids it lacks keep their value. A value that
			// is not a number makes float.Parse throw.
			m_charms[entry.Key.ToString()] = float.Parse(entry.Value.ToString());
		}
	}

	public void ClearSaveData()
	{
		// Clearing drops any id outside s_charmIds before reseeding the listed ones at 0.
		m_charms.Clear();
		foreach (string charmId in s_charmIds)
		{
			m_charms[charmId] = 0f;
		}
	}
}
