/*
 * Each time the object is enabled, it looks up a string by id, fills in game values, applies the
 * chosen case and shows it in the sibling Text.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LocalizedText : MonoBehaviour {
    [SerializeField] private string m_stringId;
    [SerializeField] private Capitalization m_capitalization;

    private Text m_text;

    [System.Serializable]
    private enum Capitalization {
        None,
        Upper,
        Lower
    }

    private void Awake() {
        // Awake runs before OnEnable, so m_text is ready when the first UpdateDisplay runs.
        m_text = GetComponent<Text>();
    }

    private void OnEnable() {
        UpdateDisplay();
    }

    private void UpdateDisplay() {
        string text = GameUtils.ReplaceGameValuesInString(Strings.Get(m_stringId));
        if (m_capitalization == Capitalization.Upper) {
            text = text.ToUpper();
        }
        else if (m_capitalization == Capitalization.Lower) {
            text = text.ToLower();
        }
        m_text.text = text;
    }
}
