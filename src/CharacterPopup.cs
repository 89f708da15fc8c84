/// <summary>
/// Shows a character portrait with a speech bubble that slides up from below the screen, plays an
/// optional voice line, waits, then slides back down. CreatePopup builds the root object and hands
/// off to Initialize, which builds the visuals and starts the slide-in tween. When the slide-in
/// ends, its completion handler starts the voice and sets m_isWaiting, which lets Update count down
/// m_waitTimeRemaining. When the countdown ends, MoveCharacterOffScreen slides the popup out,
/// raises OnPopupComplete and destroys the children. Both tweens share m_tween, and the global
/// pause events freeze the tween, the audio and the countdown together.
/// </summary>
public class CharacterPopup : UnityEngine.MonoBehaviour {
    /// <summary>
    /// Seconds the popup stays up after sliding in when no voice length is known; ResetWaitTime
    /// restores it.
    /// </summary>
    private const float WaitTime = 7f;
    /// <summary>
    /// Static, so one listener hears skips from every popup; Skip passes the skipped instance.
    /// </summary>
    public static System.Action<CharacterPopup> OnPopupSkipped;
    /// <summary>
    /// Raised when the slide-out tween completes, before the popup's children are destroyed.
    /// </summary>
    public System.Action OnPopupComplete;
    /// <summary>
    /// Holds whichever slide is running; each completion handler sets it back to null, so pause,
    /// unpause and OnDisable only act on a live tween.
    /// </summary>
    private Prime31.ZestKit.ITween<UnityEngine.Vector3> m_tween;
    /// <summary>
    /// True from the end of the slide-in until the countdown expires; Update ignores the timer
    /// while it is false.
    /// </summary>
    private bool m_isWaiting;
    /// <summary>
    /// Image height read in Initialize; the popup starts and ends this far below its rest position.
    /// </summary>
    private float m_characterHeight;
    private UnityEngine.RectTransform m_popupTransform;
    /// <summary>
    /// A value of 1 anchors to the bottom-right and uses the right-hand bubble prefab; any other
    /// value anchors bottom-left and uses the left-hand prefab.
    /// </summary>
    private int m_direction;
    private Character.CharacterName m_characterName;
    /// <summary>
    /// While true, Update does not count down and Skip does nothing, so the popup stays until
    /// MoveCharacterOffScreen is called directly.
    /// </summary>
    private bool m_muteMoveOutDelay;
    /// <summary>
    /// Set once the slide-out starts, so repeated calls to MoveCharacterOffScreen do nothing.
    /// </summary>
    private bool m_isMovingOffscreen;
    private bool m_isPaused;
    private UnityEngine.GameObject m_storyDialogueObject;
    private AudioTrack m_audioTrack;
    /// <summary>
    /// Counts down in Update; Initialize and SayLine replace it with the voice length when one is
    /// reported.
    /// </summary>
    private float m_waitTimeRemaining = WaitTime;
    /// <summary>
    /// Voice resource path under "vo/"; empty means no voice.
    /// </summary>
    private string m_vo = string.Empty;

    public bool IsMovingOffScreen {
        get { return m_isMovingOffscreen; }
    }
    public Character.CharacterName CharacterName {
        get { return m_characterName; }
    }
    public bool MuteMoveOutDelay {
        get { return m_muteMoveOutDelay; }
        set { m_muteMoveOutDelay = value; }
    }
    public int Direction {
        get { return m_direction; }
    }
    public string VoClipName {
        get {
            // Keeps only the text after the last '/', so "a/b" gives "b"; an empty m_vo yields an
            // empty name, because Split returns one empty element.
            string[] parts = m_vo.Split(new char[] { '/' });
            return parts[parts.Length - 1];
        }
    }

    /// <summary>
    /// Initialize is private, so this is where a popup gets built: a root object anchored to a
    /// bottom corner, an AudioSource, and the popup component, which is then initialized.
    /// </summary>
    public static CharacterPopup CreatePopup(UnityEngine.Transform parent, Character.CharacterName characterName, string stringID, string vo = "", int direction = 1) {
        UnityEngine.GameObject popupObject = new UnityEngine.GameObject("CharacterPopup");
        popupObject.transform.SetParent(parent);
        popupObject.transform.localPosition = UnityEngine.Vector3.zero;
        UnityEngine.RectTransform rectTransform = popupObject.AddComponent<UnityEngine.RectTransform>();
        // An anchor x of 1 pins the root to the bottom-right corner for direction 1; any other
        // direction pins it to the bottom-left.
        rectTransform.anchorMin = new UnityEngine.Vector2((direction == 1 ? 1f : 0f), 0f);
        rectTransform.anchorMax = new UnityEngine.Vector2((direction == 1 ? 1f : 0f), 0f);
        rectTransform.pivot = new UnityEngine.Vector2(0.5f, 0.5f);
        rectTransform.localScale = UnityEngine.Vector3.one;
        CharacterPopup popup = popupObject.AddComponent<CharacterPopup>();
        popupObject.AddComponent<UnityEngine.AudioSource>();
        popup.Initialize(characterName, stringID, vo, direction);
        return popup;
    }

    private void OnEnable() {
        // These handlers are subscribed while the popup is enabled; OnDisable removes the same
        // ones.
        GameStateManager.GamePause += new GameStateManager.GamePauseHandler(OnGamePause);
        GameStateManager.GameUnpause += new GameStateManager.GameUnpauseHandler(OnGameUnpause);
    }

    private void OnDisable() {
        GameStateManager.GamePause -= new GameStateManager.GamePauseHandler(OnGamePause);
        GameStateManager.GameUnpause -= new GameStateManager.GameUnpauseHandler(OnGameUnpause);
        // Halts a slide still in progress on a disabled popup and drops the reference, so a later
        // pause or unpause does not touch it.
        if (m_tween != null) {
            if (m_tween.isRunning()) {
                m_tween.stop(false);
            }
            m_tween = null;
        }
        // Stops the voice by the name derived from m_vo, whether or not it is still playing.
        AudioManager.Instance.StopClip(VoClipName);
    }

    private void OnGamePause() {
        // The flag also freezes the countdown in Update, so tween, audio and timer stop together.
        m_isPaused = true;
        if (m_tween != null) {
            m_tween.pause();
        }
        if (m_audioTrack != null) {
            m_audioTrack.Pause();
        }
    }

    private void OnGameUnpause() {
        m_isPaused = false;
        if (m_tween != null) {
            m_tween.resume();
        }
        if (m_audioTrack != null) {
            m_audioTrack.Resume();
        }
    }

    /// <summary>
    /// Builds a child "Popup" holding the portrait and the bubble, places it one image-height below
    /// rest, and tweens it up to zero.
    /// </summary>
    private void Initialize(Character.CharacterName characterName, string stringID, string vo = "", int direction = 1) {
        m_direction = direction;
        m_characterName = characterName;

        UnityEngine.GameObject popupObject = new UnityEngine.GameObject("Popup");
        popupObject.transform.SetParent(transform);
        popupObject.transform.localPosition = UnityEngine.Vector3.zero;
        popupObject.transform.localScale = UnityEngine.Vector3.one;
        m_popupTransform = popupObject.AddComponent<UnityEngine.RectTransform>();

        // The portrait uses the character's current chapter outfit.
        GameImage characterImage = GameImage.CreateImage(CharacterManager.Instance.Characters[characterName].CurrentChapterOutfitName);
        UnityEngine.Transform imageTransform = characterImage.transform;
        UnityEngine.RectTransform imageRect = characterImage.Image.rectTransform;
        imageTransform.SetParent(m_popupTransform);
        imageTransform.localScale = UnityEngine.Vector3.one * 0.985f;
        imageRect.pivot = new UnityEngine.Vector2(0.7f, 0.35f);
        imageTransform.localPosition = UnityEngine.Vector3.zero;
        m_characterHeight = imageRect.sizeDelta.y;

        // The portrait itself acts as the skip button; Transition.None means a press gives no
        // visual change.
        UnityEngine.UI.Button skipButton = characterImage.gameObject.AddComponent<UnityEngine.UI.Button>();
        skipButton.transition = UnityEngine.UI.Selectable.Transition.None;
        skipButton.onClick.AddListener(new UnityEngine.Events.UnityAction(OnSkipPressed));

        // The popup starts below its rest point; for example, an image 600 tall starts at y = -600
        // and tweens up to 0.
        m_popupTransform.localPosition = new UnityEngine.Vector3(0f, -imageRect.sizeDelta.y, 0f);

        // For two specific characters the portrait is moved left and mirrored; a third is moved
        // and shrunk to 0.84 instead of the default 0.985 scale.
        if (characterName == Character.CharacterName.Nancy) {
            imageTransform.localPosition = new UnityEngine.Vector3(-245f, 0f, 0f);
            FlipHorizontally(imageTransform);
        } else if (characterName == Character.CharacterName.George) {
            imageTransform.localPosition = new UnityEngine.Vector3(-263f, 0f, 0f);
            FlipHorizontally(imageTransform);
        }
        if (characterName == Character.CharacterName.Alexa) {
            imageTransform.localPosition = new UnityEngine.Vector3(-87f, 0f, 0f);
            imageTransform.localScale = UnityEngine.Vector3.one * 0.84f;
        }
        // Left-facing popups then shift the portrait 300 to the right, so an offset of -245
        // becomes 55.
        if (direction == -1) {
            imageTransform.localPosition += new UnityEngine.Vector3(300f, 0f, 0f);
        }

        string dialoguePrefabName = (direction == 1) ? "StoryDialogue" : "StoryDialogueLeft";
        UnityEngine.GameObject dialoguePrefab = (UnityEngine.GameObject)UnityEngine.Resources.Load(dialoguePrefabName);
        m_storyDialogueObject = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(dialoguePrefab, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity);
        m_storyDialogueObject.transform.SetParent(m_popupTransform);
        m_storyDialogueObject.transform.localScale = UnityEngine.Vector3.one;

        StoryDialogue dialogue = m_storyDialogueObject.GetComponent<StoryDialogue>();
        // Both the speaker name and the line go through ReplaceGameValuesInString;
        // AdjustTextBackground(150f) then resizes the bubble for the new text.
        dialogue.SpeakerText.text = GameUtils.ReplaceGameValuesInString(CharacterManager.Instance.Characters[characterName].LocalizedName);
        dialogue.DialogueText.text = GameUtils.ReplaceGameValuesInString(Strings.Get(stringID));
        dialogue.AdjustTextBackground(150f);

        m_storyDialogueObject.transform.localPosition = UnityEngine.Vector3.zero;
        UnityEngine.RectTransform dialogueRect = (UnityEngine.RectTransform)m_storyDialogueObject.transform;
        // The bubble's x offset mirrors with direction so the bubble sits on the inner side of the
        // portrait.
        float dialogueX = (direction == 1) ? -583f : 448f;
        dialogueRect.anchoredPosition3D = new UnityEngine.Vector3(dialogueX, 574f, 0f);

        m_vo = vo;
        float voLength = VoManager.Instance.GetVoLength(m_vo);
        // A length of -1 means none was found, so the default 7 seconds is kept.
        if (voLength != -1f) {
            m_waitTimeRemaining = voLength;
        }

        // The slide-in lasts 0.5 s with a BackOut ease. Only when it completes do the voice start
        // and the countdown begin.
        m_tween = Prime31.ZestKit.ZestKitExtensions.ZKanchoredPosition3DTo(m_popupTransform, UnityEngine.Vector3.zero, 0.5f)
            .setEaseType(Prime31.ZestKit.EaseType.BackOut)
            .setCompletionHandler(tween => {
                // The null check avoids a second playback when SayLine already started a voice
                // during the slide-in.
                if (m_vo != string.Empty && m_audioTrack == null) {
                    m_audioTrack = AudioManager.Instance.PlayResourceSfx("vo/" + m_vo, 1f);
                }
                m_isWaiting = true;
                m_tween = null;
            });
        m_tween.start();
    }

    /// <summary>
    /// Negating the x scale mirrors the transform; applying it twice restores the original.
    /// </summary>
    private static void FlipHorizontally(UnityEngine.Transform target) {
        UnityEngine.Vector3 scale = target.localScale;
        scale.x = -scale.x;
        target.localScale = scale;
    }

    private void Update() {
        // Counting runs only while the game is unpaused, the popup is not muted and the slide-in
        // has finished.
        if (m_isPaused) {
            return;
        }
        if (MuteMoveOutDelay || !m_isWaiting) {
            return;
        }
        m_waitTimeRemaining -= UnityEngine.Time.deltaTime;
        if (m_waitTimeRemaining <= 0f) {
            // Clearing m_isWaiting stops further counting, so the slide-out is triggered once from
            // here.
            m_isWaiting = false;
            MoveCharacterOffScreen();
        }
    }

    /// <summary>
    /// Has no effect after the countdown has expired, because m_isWaiting is then false and Update
    /// no longer counts.
    /// </summary>
    public void ResetWaitTime() {
        m_waitTimeRemaining = WaitTime;
    }

    public void MoveCharacterOffScreen() {
        if (m_isMovingOffscreen) {
            return;
        }
        if (m_audioTrack != null) {
            // Stops the voice by the name of the clip actually loaded in the track's source.
            AudioManager.Instance.StopClip(m_audioTrack.Source.clip.name);
            m_audioTrack = null;
        }
        m_isMovingOffscreen = true;
        // The target is the same offset the slide-in started from, so the popup leaves the way it
        // came.
        UnityEngine.Vector3 offscreenPosition = new UnityEngine.Vector3(0f, -m_characterHeight, 0f);
        m_tween = Prime31.ZestKit.ZestKitExtensions.ZKanchoredPosition3DTo(m_popupTransform, offscreenPosition, 0.5f)
            .setEaseType(Prime31.ZestKit.EaseType.QuadOut)
            .setCompletionHandler(tween => {
                if (OnPopupComplete != null) {
                    OnPopupComplete();
                }
                // Only the children of the root are passed for destruction; the root object and
                // this component are not.
                Extensions.DestroyAllChildrenImmediate(transform);
                m_tween = null;
            });
        m_tween.start();
    }

    /// <summary>
    /// Replaces the shown text and voice on a popup already on screen; an empty vo plays no voice.
    /// </summary>
    public void SayLine(string stringId, string vo = "") {
        if (m_audioTrack != null) {
            // The old clip is stopped before m_vo is overwritten, because VoClipName is derived
            // from m_vo.
            AudioManager.Instance.StopClip(VoClipName);
        }
        StoryDialogue dialogue = m_storyDialogueObject.GetComponent<StoryDialogue>();
        dialogue.DialogueText.text = GameUtils.ReplaceGameValuesInString(Strings.Get(stringId));
        dialogue.AdjustTextBackground(150f);
        m_vo = vo;
        float voLength = VoManager.Instance.GetVoLength(m_vo);
        // If no length is reported, the remaining time is kept as it is rather than reset to 7
        // seconds.
        if (voLength != -1f) {
            m_waitTimeRemaining = voLength;
        }
        // The new voice starts at once, even mid-slide-in; an empty vo clears the track reference.
        m_audioTrack = m_vo != string.Empty ? AudioManager.Instance.PlayResourceSfx("vo/" + m_vo, 1f) : null;
    }

    private void OnSkipPressed() {
        Skip();
    }

    /// <summary>
    /// Zeroing the timer makes the next Update, once waiting, start the slide-out; a skip during
    /// the slide-in therefore takes effect as soon as the slide-in completes.
    /// </summary>
    public void Skip() {
        if (MuteMoveOutDelay) {
            return;
        }
        m_waitTimeRemaining = 0f;
        // m_audioTrack stays set here; MoveCharacterOffScreen clears it when the slide-out begins.
        AudioManager.Instance.StopClip(VoClipName);
        if (OnPopupSkipped != null) {
            OnPopupSkipped(this);
        }
    }
}
