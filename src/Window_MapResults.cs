using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The battle's results: who won, the gold scavenged, the experience earned and the survivors of each side.
/// Select returns to the Overmap.
/// </summary>
public class Window_MapResults : MonoBehaviour {

	private static Window_MapResults instance;

	private void Awake() {
		instance = this;
		// Hidden until Show; Update runs only while active, so Select does nothing before the
		// results appear.
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Needs Awake to have run, since instance is null before that.
	/// </summary>
	public static void Show(bool friendlyWin, int gold, int experience, int friendlySurvivors, int enemySurvivors) {
		instance.Show_Instance(friendlyWin, gold, experience, friendlySurvivors, enemySurvivors);
	}

	private void Show_Instance(bool friendlyWin, int gold, int experience, int friendlySurvivors, int enemySurvivors) {
		transform.Find("Title").GetComponent<Text>().text = Localization.GetString(friendlyWin ? Localization.Key.Victory : Localization.Key.Defeat).ToUpper();
		transform.Find("Gold").GetComponent<Text>().text = Localization.GetString(Localization.Key.Gold).ToUpper() + ": " + gold;
		transform.Find("Experience").GetComponent<Text>().text = Localization.GetString(Localization.Key.Experience).ToUpper() + ": " + experience;
		// Survivors is filled with both counts, friendly then enemy, e.g. 3 and 5.
		transform.Find("Survivors").GetComponent<Text>().text = Localization.GetString(Localization.Key.Survivors, friendlySurvivors, enemySurvivors).ToUpper();
		transform.Find("Continue").GetComponent<Text>().text = Localization.GetString(Localization.Key.Menu_Continue).ToUpper();
		Debug.Log("Battle results: " + (friendlyWin ? "won" : "lost") + ", gold " + gold + ", experience " + experience + ", survivors " + friendlySurvivors + "/" + enemySurvivors);
		gameObject.SetActive(true);
	}

	private void Update() {
		if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Select)) {
			Loader.Load("Overmap");
		}
	}
}
