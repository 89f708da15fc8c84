/*
 * Collects an email address, checks it, posts it as a web form, and shows either a success or a
 * failure message. Three containers stand for the states submit, in progress and complete, and
 * only one is active at a time. Update slides the panel up toward a set position while the input
 * field has focus and eases it back otherwise, so the on-screen keyboard does not cover the field.
 * Both cancel buttons bring back the options panel and remove this one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class EmailPanel : MonoBehaviour {

	[SerializeField] private InputField m_inputField;
	[SerializeField] private Button m_submitButton;
	[SerializeField] private Button m_cancelButton;
	[SerializeField] private Button m_completeCancelButton;

	[SerializeField] private Text m_completeText;

	[SerializeField] private RectTransform m_containerTransform;
	/// <summary>
	/// Captured once in Awake from the layout. OnEnable and Update use it as the resting position.
	/// </summary>
	private Vector3 m_containerDefaultPos;

	[SerializeField] private Vector3 m_containerInputPos;

	[SerializeField] private GameObject m_submitContainer;
	[SerializeField] private GameObject m_progressContainer;
	[SerializeField] private GameObject m_completeContainer;

	private void Awake() {
		m_submitButton.onClick.AddListener(OnSubmitButtonClicked);
		m_cancelButton.onClick.AddListener(OnCancelButtonClicked);
		m_completeCancelButton.onClick.AddListener(OnCancelButtonClicked);

		// Sets the content type, the mobile keyboard and the character filter to email, so the
		// field only accepts characters valid in an address.
		m_inputField.contentType = InputField.ContentType.EmailAddress;
		m_inputField.keyboardType = TouchScreenKeyboardType.EmailAddress;
		m_inputField.characterValidation = InputField.CharacterValidation.EmailAddress;
		m_inputField.shouldHideMobileInput = false;

		m_containerDefaultPos = m_containerTransform.anchoredPosition3D;
	}

	private void OnEnable() {
		// Each opening starts with an empty field, the resting position and the submit state,
		// whatever state the last visit ended in.
		m_inputField.text = string.Empty;
		m_containerTransform.anchoredPosition3D = m_containerDefaultPos;

		m_submitContainer.SetActive(true);
		m_progressContainer.SetActive(false);
		m_completeContainer.SetActive(false);
		
		GoogleAnalyticsV4.instance.LogScreen("E-mail Screen");
	}

	private void Update () {
		// While either button is selected, the container stays where it is instead of sliding.
		if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == m_submitButton.gameObject) {
			return;
		} else if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == m_cancelButton.gameObject) {
			return;
		} else if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == m_inputField.gameObject) {
			// The Lerp covers a fraction of deltaTime × 10 of the remaining distance each frame.
			// At 60 fps that is about 0.167, so the panel moves about a sixth of the way each
			// frame and slows as it nears the target.
			m_containerTransform.anchoredPosition3D = Vector3.Lerp(m_containerTransform.anchoredPosition3D, m_containerInputPos, Time.deltaTime * 10);
		} else {
			m_containerTransform.anchoredPosition3D = Vector3.Lerp(m_containerTransform.anchoredPosition3D, m_containerDefaultPos, Time.deltaTime * 10);
		}	
	}
	
	private void OnSubmitButtonClicked() {
		// An invalid address plays a negative sound and leaves the panel in the submit state.
		// Nothing is sent.
		if( !TestEmail.IsEmail(m_inputField.text) ) {
			AudioManager.Instance.PlaySfx("puppy_negative", 1);
			return;
		}

		m_submitContainer.SetActive(false);
		m_progressContainer.SetActive(true);

		StartCoroutine( SubmitEmail(m_inputField.text) );
	}

	/// <summary>
	/// Posts the address in the your-email field, together with fixed form fields. It waits for the
	/// request, then fills the completion text.
	/// </summary>
	private IEnumerator SubmitEmail(string emailAddress) {
		Debug.Log("Submitting " + emailAddress);

		WWWForm form = new WWWForm();

		form.AddField("_wpcf7", "13752");
		form.AddField("_wpcf7_version", "4.3.1");
		form.AddField("_wpcf7_locale", "en_US");
		form.AddField("_wpcf7_unit_tag", "wpcf7-f13752-p13754-o1");
		form.AddField("_wpnonce", "YOUR_WPNONCE");
		form.AddField("your-email", emailAddress);
		form.AddField("quiz-415", "HsRJaJHGoCBLW7aG");
		form.AddField("_wpcf7_quiz_answer_quiz-415", "YOUR_QUIZ_ANSWER_HASH");

		WWW www = new WWW("http://www.signup.example/#wpcf7-f12295-p12291-o1", form);

		yield return www;

		// A null error counts as success. In both cases the progress container is swapped for the
		// completion container, so the player can only leave through the complete cancel button.
		if (www.error == null) {
			Debug.Log("success");
			m_completeText.text = Strings.Get("MENU_EMAIL_SUBMIT_SUCCESS");
		} else {
			Debug.Log(www.error);
			m_completeText.text = Strings.Get("MENU_EMAIL_SUBMIT_FAIL");
		}

		m_progressContainer.SetActive(false);
		m_completeContainer.SetActive(true);
	}

	private void OnCancelButtonClicked() {
		// Used by both cancel buttons. It re-adds the options panel, looked up by its key, before
		// removing this one.
		PanelManager.Instance.AddPanel( PanelManager.Instance.GetKeyPanel("OptionsPanel") );
		PanelManager.Instance.RemovePanel( gameObject );
	}
}
