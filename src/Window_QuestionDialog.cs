using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A yes/no question: the cursor moves between Yes (0) and No (1), Select answers, Back answers No.
/// </summary>
public class Window_QuestionDialog : MonoBehaviour {

	public enum Buttons {
		YesNo,
	}

	private static Window_QuestionDialog instance;

	private MyUtils.DelVoid onYes;
	private MyUtils.DelVoid onNo;
	private int selectedIndex;

	private void Awake() {
		instance = this;
		gameObject.SetActive(false);
	}

	public static void Show(string text, Buttons buttons, MyUtils.DelVoid onYes, MyUtils.DelVoid onNo, int startIndex) {
		instance.Show_Instance(text, onYes, onNo, startIndex);
	}

	private void Show_Instance(string text, MyUtils.DelVoid onYes, MyUtils.DelVoid onNo, int startIndex) {
		transform.Find("Text").GetComponent<Text>().text = text;
		transform.Find("Yes").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Yes).ToUpper();
		transform.Find("No").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.No).ToUpper();
		this.onYes = onYes;
		this.onNo = onNo;
		// startIndex should be 0 (Yes) or 1 (No); any other value highlights neither.
		Select(startIndex);
		gameObject.SetActive(true);
	}

	private void Select(int index) {
		selectedIndex = index;
		transform.Find("Yes").Find("Background").gameObject.SetActive(index == 0);
		transform.Find("No").Find("Background").gameObject.SetActive(index == 1);
	}

	private void Update() {
		if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Left) || InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Right) ||
		    InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Up) || InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Down)) {
			// Any direction flips between the two, e.g. 0 to 1.
			Select(1 - selectedIndex);
		}
		// Checked after the move, so a move and Select in the same frame answer the flipped
		// choice; Select wins over Back.
		if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Select)) {
			Answer(selectedIndex == 0);
		} else if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
			Answer(false);
		}
	}

	private void Answer(bool yes) {
		// Hidden before the callback, so the callback may show another question.
		gameObject.SetActive(false);
		MyUtils.DelVoid answer = yes ? onYes : onNo;
		if (answer != null) answer();
	}

	public static bool IsVisible_Static() {
		return instance.gameObject.activeSelf;
	}
}
