/*
 * Gates a caller's action behind typing a randomly rolled digit code. Each time the panel is
 * enabled it rolls one digit per entry box and spells them out as localized words. The number and
 * backspace buttons edit the typed string, and every edit redraws the boxes and compares the whole
 * string with the code. A match locks input, tints the boxes, plays a sound and after a short
 * delay runs the success callback and removes the panel; cancel or Escape runs the failure
 * callback instead.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class AgeGatePanel : MonoBehaviour {

	[SerializeField]
	private Color m_textColor;

	[SerializeField]
	private Color m_successTextColor;

	[SerializeField]
	private Text[] m_enteredNumbersText;

	[SerializeField]
	private Text m_numbersToEnterText;

	[SerializeField]
	private Button[] m_numberButtons;

	[SerializeField]
	private Button m_cancelButton;

	[SerializeField]
	private Button m_backspaceButton;

	private bool m_succeeded;

	private string m_enteredNumbers = string.Empty;
	private string m_numbersToEnter = string.Empty;

	private Action m_onSuccess;
	private Action m_onFailure;

	private void Awake() {

		// The button at array position i submits digit i, so the array must be ordered 0 to 9;
		// index copies i so each listener keeps its own value rather than the shared loop
		// variable.
		for(int i = 0, l = m_numberButtons.Length; i < l; i++) {
			int index = i;
			Button button = m_numberButtons[i];
			button.onClick.AddListener(() => { OnNumberButtonClicked(index); });
		}

		m_cancelButton.onClick.AddListener(OnCancelClick);

		m_backspaceButton.onClick.AddListener(OnBackspaceButtonClick);
	}

	private void OnEnable() {
		// Every showing starts fresh, with a new code, empty input and the normal text colour.
		m_succeeded = false;
		SetTextColor(m_textColor);
		m_enteredNumbers = string.Empty;
		RollNumbersToEnter();
		UpdateEnteredNumbersText();
	}

	private void OnDisable() {
		// Stopping coroutines here means a panel closed during the success delay never reaches the
		// success callback.
		StopAllCoroutines();
	}

	private void Update() {
		//Test for escape key
		if (Input.GetKeyDown(KeyCode.Escape)) {
			OnCancelClick();
		}
	}

	private void RollNumbersToEnter() {
		m_numbersToEnter = string.Empty;
		m_numbersToEnterText.text = string.Empty;

		for(int i = 0; i < m_enteredNumbersText.Length; i++) {
			// Range with int bounds excludes 10, giving a digit from 0 to 9; e.g. three boxes
			// rolling 4, 0, 7 give the code "407" and a prompt made of the NUMBER_4, NUMBER_0 and
			// NUMBER_7 strings joined by commas.
			string number = UnityEngine.Random.Range(0, 10).ToString();
			m_numbersToEnter += number;
			string text = Strings.Get("NUMBER_" + number);
			if(i > 0) { text = ", " + text; }
			m_numbersToEnterText.text += text;
		}
	}

	public void OnNumberButtonClicked(int number) {
		//do not allow new numbers once all boxes are filled.
		if(m_enteredNumbers.Length == m_enteredNumbersText.Length) { return; }
		
		//do not allow number changes after we've succeeded
		if(m_succeeded) { return; }

		m_enteredNumbers += number.ToString();
		UpdateEnteredNumbersText();
	}

	public void OnCancelClick() {
		if(m_onFailure != null) { m_onFailure(); }
		PanelManager.Instance.RemovePanel ("AgeGatePanel");
	}

	private void UpdateEnteredNumbersText() {

		int maxCount = m_enteredNumbersText.Length;
		int inputCount = m_enteredNumbers.Length;

		for(int i = 0; i < maxCount; i++) {
			if(i < inputCount) {
				//display the input
				m_enteredNumbersText[i].text = m_enteredNumbers[i].ToString();
			} else {
				m_enteredNumbersText[i].text = string.Empty;
			}
		}

		// The whole strings are compared, so success comes only once every box holds the right
		// digit.
		if(m_enteredNumbers != m_numbersToEnter) {
			Debug.Log("Code incorrect.");
		} else {
			Debug.Log("Code correct");
			m_succeeded = true;
			StartCoroutine(PlaySuccess());
		}
	}

	private IEnumerator PlaySuccess() {
		int numFields = m_enteredNumbersText.Length;

		for(int i = 0; i < numFields; i++) {
			SetTextColor(m_successTextColor);
		}

		AudioManager.Instance.PlaySfx("sfx_new_suspect", 1f);
		yield return new WaitForSeconds(0.75f);

		if(m_onSuccess != null) {
			m_onSuccess();
			// Cleared so the callback runs at most once per Show.
			m_onSuccess = null;
		}

		PanelManager.Instance.RemovePanel ("AgeGatePanel");
	}

	private void SetTextColor(Color color) {
		for(int i = 0, l = m_enteredNumbersText.Length; i < l; i++) {
			m_enteredNumbersText[i].color = color;
		}
	}

	public void OnBackspaceButtonClick() {
		if(m_enteredNumbers.Length == 0 || m_succeeded) { return; } //can't backspace with no input or then correct
		m_enteredNumbers = m_enteredNumbers.Substring(0, m_enteredNumbers.Length - 1);
		UpdateEnteredNumbersText();
	}

	public static AgeGatePanel Show(Action onSuccess, Action onFailure = null) {
		// OnEnable never reads the callbacks, so assigning them after AddPanel still takes effect.
		AgeGatePanel panel = PanelManager.Instance.AddPanel("AgeGatePanel").GetComponent<AgeGatePanel>();
		panel.m_onSuccess = onSuccess;
		panel.m_onFailure = onFailure;
		return panel;
	}
}
