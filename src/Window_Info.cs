using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The battle HUD: the reinforcements each side still has in reserve, and a few seconds of message when
/// soldiers or knights join the battle. It counts the soldiers each side loses for PrintCasualties.
/// </summary>
public class Window_Info : MonoBehaviour {

	private const float MessageTime = 5f;

	private static Window_Info instance;

	private int friendlyCasualties;
	private int enemyCasualties;
	private float messageTimer;
	private float knightMessageTimer;

	private void Awake() {
		instance = this;
		transform.Find("Message").gameObject.SetActive(false);
		transform.Find("KnightMessage").gameObject.SetActive(false);
	}

	private void Start() {
		// GameHandler's Awake resets the listeners, so this one is added in Start.
		Event_Speaker.Add_Listener(Event_Callback, "Window_Info");
		RefreshReinforcementAmount();
	}

	private void Event_Callback(myNameSpace.Event_Trigger trigger, object obj) {
		if (trigger == myNameSpace.Event_Trigger.UnitDied) {
			Unit unit = obj as Unit;
			if (unit != null) {
				if (unit.IsEnemy()) enemyCasualties++;
				else friendlyCasualties++;
			}
		}
	}

	private void Update() {
		messageTimer = TickMessage("Message", messageTimer);
		knightMessageTimer = TickMessage("KnightMessage", knightMessageTimer);
	}

	private float TickMessage(string childName, float timer) {
		if (timer <= 0f) return timer;
		timer -= Time.unscaledDeltaTime;
		if (timer <= 0f) transform.Find(childName).gameObject.SetActive(false);
		return timer;
	}

	public static void RefreshReinforcementAmount() {
		instance.transform.Find("Reinforcements_Friendly").GetComponent<Text>().text = Localization.GetString(Localization.Key.Reinforcements).ToUpper() + ": " + GameHandler.mapArmiesFighting.GetSoldierAmount(false);
		instance.transform.Find("Reinforcements_Enemy").GetComponent<Text>().text = Localization.GetString(Localization.Key.EnemyReinforcements).ToUpper() + ": " + GameHandler.mapArmiesFighting.GetSoldierAmount(true);
	}

	/// <summary>
	/// Knight messages have their own line, so a knight joining does not hide a reinforcement message.
	/// The colour is red for the enemy side, blue for the player's.
	/// </summary>
	public static void SetMessageText(string message, bool knightMessage, bool isEnemy) {
		string childName = knightMessage ? "KnightMessage" : "Message";
		Text text = instance.transform.Find(childName).GetComponent<Text>();
		text.text = message;
		text.color = isEnemy ? new Color(1f, .2f, .2f) : new Color(.2f, .6f, 1f);
		text.gameObject.SetActive(true);
		if (knightMessage) instance.knightMessageTimer = MessageTime;
		else instance.messageTimer = MessageTime;
		Debug.Log(message);
	}

	public static void PrintCasualties() {
		Debug.Log("Casualties: friendlies " + instance.friendlyCasualties + ", enemies " + instance.enemyCasualties);
	}
}
