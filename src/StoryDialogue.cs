using UnityEngine;
using UnityEngine.UI;

public class StoryDialogue : MonoBehaviour
{
	[SerializeField] private Text		m_speakerText;
    [SerializeField] private Text       m_dialogueText;

	public Text SpeakerText { get { return m_speakerText; } }
	public Text DialogueText { get { return m_dialogueText; } }

	/// <summary>
	/// Width is fixed at 521. Height is text height plus padding, e.g. 200 + 150 = 350.
	/// </summary>
	public void AdjustTextBackground( float padding = 150 )
    {
        // There is a content size fitter on the prefab that should really do this, but it seems to be off by a frame.
        // This seems to make it work properly.
        ((RectTransform)transform).sizeDelta = new Vector2( 521f, m_dialogueText.preferredHeight + padding );
    }
}
