using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's upgrades, gold and soldiers. Back closes it and gives the controls back.
/// </summary>
public class Window_PlayerUpgrades_2 : MonoBehaviour {

	private static Window_PlayerUpgrades_2 instance;

	private void Awake() {
		instance = this;
		gameObject.SetActive(false);
	}

	public static void Show() {
		// The values are read when shown and not updated while open.
		instance.transform.Find("Speed").GetComponent<Text>().text = Localization.GetString(Localization.Key.Speed) + ": " + GameState.overmapUpgrades.GetSpeed();
		instance.transform.Find("Gold").GetComponent<Text>().text = Localization.GetString(Localization.Key.Gold) + ": " + GameState.gold;
		instance.transform.Find("Soldiers").GetComponent<Text>().text = Localization.GetString(Localization.Key.Soldiers) + ": " + GameState.playerInfo.GetArmy().soldierAmount;
		instance.gameObject.SetActive(true);
	}

	private void Update() {
		if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
			gameObject.SetActive(false);
			// Controls are always turned back on, whatever they were before Show.
			OvermapControls.isEnabled = true;
		}
	}
}
