/*
 * Dress-up screen where the player picks each character's outfit for the selected chapter. Awake
 * builds one DressUpCharacter object per configured character, dresses it in its current chapter
 * outfit and wires the character and garment buttons. SetCurrentCharacter rotates the characters
 * over the reference transforms so the selected one takes the first slot. SelectOutfit writes the
 * choice to CharacterManager and records it as tried. Swipes cycle characters with wraparound.
 * Done sets a charm once no outfits are left untried, and Back resets the chapter outfits before
 * returning to page select.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using Prime31.ZestKit;

using UnityEngine.UI;

public class DressUpPanel : MonoBehaviour
{
    [SerializeField]
	private List<Character.CharacterName> m_characters;
	
	[SerializeField]
	private Button m_optionsButton;
	
	[SerializeField]
	private Button m_backButton;
	
	[SerializeField]
	private Button m_doneButton;
	
    [SerializeField]
	private GameObject m_tutorial;
	
	[SerializeField]
	private Text m_selectedCharacterNameText;
	
	[SerializeField]
	private Transform m_mainTransform;
	
	[SerializeField]
	private List<DressUpCharacterButton> m_characterButtons;
	
	[SerializeField]
	private List<GarmentButton> m_garmentButtons;
	
	private List<DressUpCharacter> m_dressUpCharacters;
	
	[SerializeField]
	private List<Transform> m_characterReferenceTransforms;
	
	private Character.CharacterName m_currentCharacter;
	
	private List<GameObject> m_currentSidebarItems = new List<GameObject>(15);
	
	private void Awake()
	{
		m_optionsButton.onClick.AddListener(() => { OnOptionsButtonClicked(); });
		m_backButton.onClick.AddListener(() => { OnBackButtonClicked(); });
		m_doneButton.onClick.AddListener(() => { OnDoneButtonClicked(); });
	
		m_dressUpCharacters = new List<DressUpCharacter>();

        if(m_tutorial != null)
        {
            m_tutorial.SetActive(false);
        }

		int numCharacters = m_characters.Count;
		for(int i = 0; i < numCharacters; i++)
		{
			Character.CharacterName characterName = m_characters[i];
			
			// Each character gets its own object under m_mainTransform at the origin with unit
			// scale; SetCurrentCharacter later moves it onto a reference transform.
			GameObject dressUpCharacterObject = new GameObject(characterName.ToString());

			dressUpCharacterObject.transform.parent = m_mainTransform;
			dressUpCharacterObject.transform.localScale = Vector3.one;
			dressUpCharacterObject.transform.localPosition = Vector3.zero;
            
			DressUpCharacter dressUpCharacter = dressUpCharacterObject.AddComponent<DressUpCharacter>();
			
			dressUpCharacter.CharacterName = characterName;
				
			dressUpCharacter.SetGarmentDefinition(GarmentDefinition.GarmentDefinitions[CharacterManager.Instance.Characters[characterName].CurrentChapterOutfitName]);
			// The starting outfit is recorded as tried straight away.
			CharacterManager.Instance.OutfitsTried.Add(CharacterManager.Instance.Characters[characterName].CurrentChapterOutfitName);
			
			m_dressUpCharacters.Add(dressUpCharacter);
			
			Button characterButton = dressUpCharacterObject.AddComponent<Button>();
			// A Button on the character object makes tapping it select that character.
			// characterName is declared inside the loop, so each listener keeps its own name.
			characterButton.onClick.AddListener(() => { SetCurrentCharacter(characterName); });
		}
		
		int numGarmentButtons = m_garmentButtons.Count;
		for(int i = 0; i < numGarmentButtons; i++)
		{
			GarmentButton garmentButton = m_garmentButtons[i];
			// garmentButton is declared inside the loop, so each listener passes its own button's
			// Index.
			garmentButton.Button.onClick.AddListener(() => { OnGarmentButtonClicked(garmentButton.Index); });
		}
		
		int numCharacterButtons = m_characterButtons.Count;
		for(int i = 0; i < numCharacterButtons; i++)
		{
			DressUpCharacterButton characterButton = m_characterButtons[i];
			characterButton.Button.onClick.AddListener(() => { SetCurrentCharacter(characterButton.CharacterName); });
		}
	}
	
	private void OnEnable()
	{
		// Resetting to None first stops SetCurrentCharacter from treating Nancy as already
		// selected and returning early. Nancy then snaps into place without tweens.
		m_currentCharacter = Character.CharacterName.None;
		SetCurrentCharacter(Character.CharacterName.Nancy, false);

		// Re-applies every character's stored outfit, not only the selected character's.
		UpdateAllOutfits();
		
		// subscribe
		GARVETEC.InputManager.OnSwipeDetected += OnSwipeDetected;
		GameStateManager.GamePause += OnGamePause;
		GameStateManager.GameUnpause += OnGameUnpause;
		
		if(GameStateManager.Instance.HasBeatenGame)
		{
			CharmManager.Instance.SetCharmValue("LOOP", 1.0f);
		}

        GoogleAnalyticsV4.instance.LogScreen("Dress Up Screen");
    }
	
	private void OnDisable()
	{
		// These remove the three handlers added in OnEnable, so repeated enables do not stack
		// them.
		GARVETEC.InputManager.OnSwipeDetected -= OnSwipeDetected;
		GameStateManager.GamePause -= OnGamePause;
		GameStateManager.GameUnpause -= OnGameUnpause;
	}
	
	private void OnGamePause()
	{
		GameObjectAnimationUtil.PauseAllChildAnimations(transform);
	}
	
	private void OnGameUnpause()
	{
		GameObjectAnimationUtil.ResumeAllChildAnimations(transform);
	}

    /// <summary>
    /// Done is hidden while the tutorial shows; HideTutorial brings it back.
    /// </summary>
    public void ShowTutorial()
    {
        AudioManager.Instance.PlayResourceSfx("vo/disguise_tutorial", 1.0f);
        m_tutorial.SetActive(true);
        m_doneButton.gameObject.SetActive(false);
    }

    public void HideTutorial()
    {
        m_tutorial.SetActive(false);
        m_doneButton.gameObject.SetActive(true);
    }

    public void ShowTutorialIfRelevant()
    {
        int chapterIndex = ChapterManager.Instance.SelectedChapterIndex + 1;
        int pageIndex = ChapterManager.Instance.SelectedPageIndex + 1;
        // Indices are zero-based, so the tutorial shows only for chapter 1 page 1, meaning indices
        // 0 and 0.
        if (chapterIndex == 1 && pageIndex == 1)
        {
            ShowTutorial();
        }
    }
	
	private void OnSwipeDetected(GARVETEC.InputManager.SwipeDirection swipeDirection)
	{
		switch(swipeDirection)
		{
		case GARVETEC.InputManager.SwipeDirection.Left:
			NextCharacter();
			break;
		case GARVETEC.InputManager.SwipeDirection.Right:
			PrevCharacter();
			break;
		default:
			break;
		}
	}
	
	private void OnOptionsButtonClicked()
	{
		GameStateManager.Instance.Save();
		PanelManager.Instance.AddPanel("GameOptionsPanel");
	}
	
	private void OnBackButtonClicked()
	{
		// reset outfits
		int numCharacters = m_dressUpCharacters.Count;
        for (int i = 0; i < numCharacters; i++)
		{
			// Each built character's outfit is reset for the selected chapter. The save runs at
			// once, while the panel switch waits for the transition.
			CharacterManager.Instance.Characters[m_dressUpCharacters[i].CharacterName].ResetOutfitForChapter(ChapterManager.Instance.SelectedChapterIndex);
		}
		
		TransitionPanel.DoTransition(delegate
		{
			PanelManager.Instance.SwitchPanel(gameObject, "PageSelectPanel");
		});
		GameStateManager.Instance.Save();
	}
	
	private void OnDoneButtonClicked()
	{
		PanelManager.Instance.SwitchPanel(gameObject, "DressUpRecapPanel");
		
		// if every outfit has been tried, award the charm
		int numOutfitsSkipped = CharacterManager.Instance.GetUntriedOutfits().Count;
		if(numOutfitsSkipped > 0)
		{
			Debug.Log(numOutfitsSkipped + " outfits left to try!");
		}
		else
		{
			CharmManager.Instance.SetCharmValue("DISGUISE_MASTER", 1.0f);
		}
	}
	
	private void SetCurrentCharacter(Character.CharacterName characterName, bool withTweens = true)
	{
		// The name label is updated even when this character is already selected, before the early
		// return.
		m_selectedCharacterNameText.text = CharacterManager.Instance.Characters[characterName].LocalizedName;
		
		if(characterName == m_currentCharacter)
		{
			return;
		}
		
		Character.CharacterName previousCharacterName = m_currentCharacter;
		m_currentCharacter = characterName;
		
		// Finds the entry in this character's garment list for the selected chapter whose name
		// matches the stored outfit.
		GarmentDefinition garmentDefinition = GarmentDefinition.CharacterChapterGarmentDefinitions[characterName][ChapterManager.Instance.SelectedChapterIndex].Find
			(
				delegate(GarmentDefinition g)
				{
					return g.Name == CharacterManager.Instance.Characters[m_currentCharacter].CurrentChapterOutfitName;
				}
			);
				
		SelectOutfit(garmentDefinition);
	

		int numCharactersButtons = m_characterButtons.Count;
		for(int i = 0; i < numCharactersButtons; i++)
		{
			DressUpCharacterButton characterButton = m_characterButtons[i];
			characterButton.SetSelected(m_currentCharacter == characterButton.CharacterName);
		}
		
		// characterIndex stays 0 if the name is not among the built characters.
		int characterIndex = 0;
		int numCharacters = m_dressUpCharacters.Count;
		for(int i = 0; i < numCharacters; i++)
		{
			if(m_dressUpCharacters[i].CharacterName == characterName)
			{
				characterIndex = i;
				break;
			}
		}

		for(int i = 0; i < numCharacters; i++)
		{
			// Slot i shows the character at (i + characterIndex) mod count, so the selected one
			// lands in slot 0. E.g. with 4 characters and index 2, slots 0 to 3 show characters 2,
			// 3, 0, 1. m_characterReferenceTransforms needs at least as many entries as there are
			// characters.
			int referenceTransformIndex = ((i + characterIndex) % numCharacters) % numCharacters;
			
			DressUpCharacter currentDressUpCharacter = m_dressUpCharacters[referenceTransformIndex];
			
			Transform referenceTransform = m_characterReferenceTransforms[i];

			if(withTweens)
			{
				// Running tweens on this character are stopped first, so a quick reselection does
				// not fight the previous 0.3 s tweens.
				ZestKit.instance.stopAllTweensWithTarget(currentDressUpCharacter.transform, false);
				currentDressUpCharacter.transform.ZKlocalPositionTo(referenceTransform.localPosition, 0.3f).setEaseType(EaseType.CubicOut).start();
				currentDressUpCharacter.transform.ZKlocalScaleTo(referenceTransform.localScale, 0.3f).setEaseType(EaseType.CubicOut).start();
				
				if(m_currentCharacter == currentDressUpCharacter.CharacterName)
				{
					// The selected character is drawn on top and the previous one just under it,
					// so the outgoing character stays in front of the rest while it moves away.
					currentDressUpCharacter.transform.SetAsLastSibling();
				}
				else if(previousCharacterName == currentDressUpCharacter.CharacterName)
				{
					currentDressUpCharacter.transform.SetSiblingIndex(currentDressUpCharacter.transform.parent.childCount - 2);
				}
			}
			else
			{
				// Without tweens, characters snap to their slots and the draw order is left
				// unchanged.
				currentDressUpCharacter.transform.localPosition = referenceTransform.localPosition;
				currentDressUpCharacter.transform.localScale = referenceTransform.localScale;
			}
		}
	}
	
	public void NextCharacter()
	{
		int currentCharacterIndex = -1;
		int numCharacters = m_dressUpCharacters.Count;
		for(int i = 0; i < numCharacters; i++)
		{
			if(m_dressUpCharacters[i].CharacterName == m_currentCharacter)
			{
				currentCharacterIndex = i;
				break;
			}
		}
		
		// If the current character is not among those built, as with None, nothing happens.
		if(currentCharacterIndex < 0)
		{
			return;
		}
		
		currentCharacterIndex++;
		// Stepping past the last index wraps to 0; e.g. with 4 characters, 3 becomes 0.
		if(currentCharacterIndex > numCharacters - 1)
		{
			currentCharacterIndex = 0;
		}
		
		SetCurrentCharacter(m_dressUpCharacters[currentCharacterIndex].CharacterName);
	}
	
	public void PrevCharacter()
	{
		int currentCharacterIndex = -1;
		int numCharacters = m_dressUpCharacters.Count;
		for(int i = 0; i < numCharacters; i++)
		{
			if(m_dressUpCharacters[i].CharacterName == m_currentCharacter)
			{
				currentCharacterIndex = i;
				break;
			}
		}
		
		if(currentCharacterIndex < 0)
		{
			return;
		}
		
		currentCharacterIndex--;
		// Stepping below 0 wraps to the last index; e.g. with 4 characters, 0 becomes 3.
		if(currentCharacterIndex < 0)
		{
			currentCharacterIndex = numCharacters - 1;
		}
		
		SetCurrentCharacter(m_dressUpCharacters[currentCharacterIndex].CharacterName);
	}
	
	private void OnGarmentButtonClicked(int index)
	{
		// index is the clicked button's Index into the current character's chapter garment list.
		List<GarmentDefinition> garmentDefinitions = GarmentDefinition.CharacterChapterGarmentDefinitions[m_currentCharacter][ChapterManager.Instance.SelectedChapterIndex];
		
		SelectOutfit(garmentDefinitions[index]);
		
        // Tutorial needs to be hidden manually. Either:
        // - each character exits the scene
        // - the page/chapter is chanted
        // - the tutorial is closed manually
        HideTutorial();
	}
	
	private void SelectOutfit(GarmentDefinition definition)
	{
		int numCharacters = m_dressUpCharacters.Count;
		for(int i = 0; i < numCharacters; i++)
		{
			// Only the selected character's object is redressed.
			if(m_dressUpCharacters[i].CharacterName == m_currentCharacter)
			{
				m_dressUpCharacters[i].SetGarmentDefinition(definition);
			}
		}
		
		CharacterManager.Instance.Characters[m_currentCharacter].CurrentChapterOutfitName = definition.Name;
		CharacterManager.Instance.OutfitsTried.Add(definition.Name);
		
		// NOTE: completion is set in CharacterManager when currentChapterOutfitName is set
		
		int numGarmentButtons = m_garmentButtons.Count;
		for(int i = 0; i < numGarmentButtons; i++)
		{
			GarmentButton garmentButton = m_garmentButtons[i];
			// A button is shown as selected when its Index equals the chosen definition's position
			// in the chapter list.
			garmentButton.SetSelected(GarmentDefinition.CharacterChapterGarmentDefinitions[m_currentCharacter][ChapterManager.Instance.SelectedChapterIndex].IndexOf(definition) == garmentButton.Index);
		}
	}
	
	private void UpdateAllOutfits()
	{
		int numCharacters = m_dressUpCharacters.Count;
		for(int i = 0; i < numCharacters; i++)
		{
            // This looks up the global GarmentDefinitions dictionary by outfit name, not the
            // per-chapter lists that SelectOutfit uses.
            m_dressUpCharacters[i].SetGarmentDefinition(GarmentDefinition.GarmentDefinitions[CharacterManager.Instance.Characters[m_dressUpCharacters[i].CharacterName].CurrentChapterOutfitName]);
		}
	}
}
