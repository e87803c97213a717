using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The second-chance panel: a bar of the time left, the correct presses out of the five needed, and the
/// message of the last press.
/// </summary>
public class Window_SecondChance : MonoBehaviour {

	private const int CorrectNeeded = 5;

	private static Window_SecondChance instance;

	private Transform barIn;

	private void Awake() {
		instance = this;
		barIn = transform.Find("Bar").Find("Bar");
		gameObject.SetActive(false);
	}

	public static void Show() {
		instance.gameObject.SetActive(true);
		instance.transform.Find("Title").GetComponent<Text>().text = Localization.GetString(Localization.Key.SecondChance).ToUpper();
		instance.transform.Find("Message").GetComponent<Text>().text = "";
	}

	public static void Hide() {
		instance.gameObject.SetActive(false);
	}

	/// <summary>
	/// Only x is scaled: 1 is full and 0 is empty.
	/// </summary>
	public static void RefreshBar(float barRatio) {
		instance.barIn.localScale = new Vector3(barRatio, 1f);
	}

	public static void SetCorrect(int correct) {
		instance.transform.Find("Correct").GetComponent<Text>().text = correct + "/" + CorrectNeeded;
	}

	public static void SetMessage(string message, Color color) {
		Text text = instance.transform.Find("Message").GetComponent<Text>();
		text.text = message;
		text.color = color;
	}

	public static void SecondChance_Completed() {
		SetMessage(Localization.GetString(Localization.Key.Revived).ToUpper() + "!", new Color(0f, 1f, 0f));
	}
}
