/*
 * Awake sets the singleton, loads the locale's strings, the asset list and the hidden-object and
 * garment definitions, then reads the save file if one exists; Start opens the title panel. Save
 * gathers this object's fields and the state of the character, chapter, charm, alert and audio
 * managers into one hashtable and writes it as JSON. Load reads the same keys back. ClearSaveData
 * resets the same parts and saves. The pause flag is flipped and then announced through static
 * events.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Boots the game data, owns the pause state and reads and writes the save file
/// (persistentDataPath/save.json).
/// </summary>
public class GameStateManager : MonoBehaviour
{
	#region Public Properties
	public delegate void GamePauseHandler();
	public delegate void GameUnpauseHandler();

	public static event GamePauseHandler GamePause;
	public static event GameUnpauseHandler GameUnpause;

	/// <summary>
	/// Null until an instance's Awake runs; each Awake overwrites it with that instance.
	/// </summary>
	public static GameStateManager Instance
	{
		get { return s_instance; }
	}

	public bool GamePaused
	{
		get { return m_gamePaused; }
	}

	public bool HasBeatenGame
	{
		get { return m_hasBeatenGame; }
	}

	/// <summary>
	/// Never null, since it is substituted into display text.
	/// </summary>
	public string PuppyName
	{
		get { return m_puppyName; }
		set { m_puppyName = value ?? string.Empty; }
	}

	public string LocaleString
	{
		get { return m_localeString; }
	}
	#endregion

	#region Serialized Vars
	[SerializeField] private string m_localeString = "en";
	#endregion

	#region Private Vars
	private const string SaveFileName = "save.json";

	private static GameStateManager s_instance;

	private bool m_gamePaused;
	private bool m_hasBeatenGame;
	private string m_puppyName = string.Empty;
	private List<int> m_tutorialLevelsComplete = new List<int>();
	#endregion

	#region Unity Methods
	/// <summary>
	/// Strings come first, since the asset list and the hidden-object names read them.
	/// </summary>
	private void Awake()
	{
		s_instance = this;

		Strings.Parse("xml/strings_" + m_localeString);
		AssetManager.LoadAssetList();
		HiddenObjectDefinition.LoadDefinitions();
		GarmentDefinition.LoadDefinitions();

		Load();
	}

	private void Start()
	{
		PanelManager.Instance.AddPanel("TitlePanel");
	}
	#endregion

	#region Public Methods
	public void FireGamePause()
	{
		// The flag changes before the event fires, so handlers that read GamePaused see the new
		// state.
		m_gamePaused = true;
		if (GamePause != null)
		{
			GamePause();
		}
	}

	public void FireGameUnpause()
	{
		m_gamePaused = false;
		if (GameUnpause != null)
		{
			GameUnpause();
		}
	}

	public void OnBeatGame()
	{
		m_hasBeatenGame = true;
		// Beating the game is written to disk at once.
		Save();
	}

	/// <summary>
	/// Duplicates are ignored. Nothing is saved here; the level reaches the file only on the next
	/// Save.
	/// </summary>
	public void SetPuppyTutorialLevelComplete(int tutorialLevel)
	{
		if (!m_tutorialLevelsComplete.Contains(tutorialLevel))
		{
			m_tutorialLevelsComplete.Add(tutorialLevel);
		}
	}

	public void Save()
	{
		Hashtable data = new Hashtable();
		data["puppyName"] = m_puppyName;
		data["hasBeatenGame"] = m_hasBeatenGame;
		// Copied into an ArrayList, the same collection type Load expects when it reads the JSON
		// back.
		data["tutorialLevelsComplete"] = new ArrayList(m_tutorialLevelsComplete);
		data[CharacterManager.HashTableKey] = CharacterManager.Instance.WriteToHashtable();
		data["chapters"] = ChapterManager.Instance.WriteToArrayList();
		data["charms"] = CharmManager.Instance.WriteToHashtable();
		data["alerts"] = AlertManager.Instance.WriteToArrayList();
		data["mutedChannels"] = AudioManager.WriteMutedChannels();

		File.WriteAllText(SavePath, data.toJson());
	}

	/// <summary>
	/// Resets every saved value and writes the empty state back.
	/// </summary>
	public void ClearSaveData()
	{
		m_puppyName = string.Empty;
		m_hasBeatenGame = false;
		m_tutorialLevelsComplete.Clear();
		CharacterManager.Instance.ClearSaveData();
		ChapterManager.Instance.ClearSaveData();
		CharmManager.Instance.ClearSaveData();
		AlertManager.Instance.ClearSaveData();
		// Passes an empty list through the same reader that Load uses for this key.
		AudioManager.ReadMutedChannels(new ArrayList());
		Save();
	}
	#endregion

	#region Private Methods
	private string SavePath
	{
		get { return Path.Combine(Application.persistentDataPath, SaveFileName); }
	}

	/// <summary>
	/// ChapterManager is read before CharacterManager, whose characters size their outfits from it.
	/// </summary>
	private void Load()
	{
		if (!File.Exists(SavePath))
		{
			// Without a save file, every field and manager keeps its starting state.
			return;
		}
		Hashtable data = File.ReadAllText(SavePath).hashtableFromJson();

		m_puppyName = data.GetStringValue("puppyName", string.Empty);
		m_hasBeatenGame = data.GetBoolValue("hasBeatenGame", false);
		m_tutorialLevelsComplete.Clear();
		// Each key is read only when it has the expected collection type. A missing or differently
		// shaped entry leaves that part at its default instead of failing the cast.
		if (data["tutorialLevelsComplete"] is ArrayList)
		{
			foreach (object level in (ArrayList)data["tutorialLevelsComplete"])
			{
				// Goes through ToString so any numeric type the JSON reader returns parses, e.g. 2
				// becomes "2" and then 2.
				m_tutorialLevelsComplete.Add(int.Parse(level.ToString()));
			}
		}
		if (data["chapters"] is ArrayList)
		{
			ChapterManager.Instance.ReadFromArrayList((ArrayList)data["chapters"]);
		}
		if (data[CharacterManager.HashTableKey] is Hashtable)
		{
			CharacterManager.Instance.ReadFromHashtable((Hashtable)data[CharacterManager.HashTableKey]);
		}
		if (data["charms"] is Hashtable)
		{
			CharmManager.Instance.ReadFromHashtable((Hashtable)data["charms"]);
		}
		if (data["alerts"] is ArrayList)
		{
			AlertManager.Instance.ReadFromArrayList((ArrayList)data["alerts"]);
		}
		if (data["mutedChannels"] is ArrayList)
		{
			AudioManager.ReadMutedChannels((ArrayList)data["mutedChannels"]);
		}
	}
	#endregion
}
