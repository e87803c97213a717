using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A visit to a friendly node: its type, garrison and the knights offered there, each with its level,
/// stats, soldiers and cost (offered anew on a visit once all are hired). Select recruits the chosen knight for its gold; Back closes the window and
/// gives the controls back.
/// </summary>
public class Window_NodeInfo : MonoBehaviour {

	private static Window_NodeInfo instance;

	// Inactive entry template, copied once per offer under "Recruits".
	public Transform pfEntry;

	private OvermapNode overmapNode;
	private CursorMenu cursorMenu;

	private void Awake() {
		instance = this;
		gameObject.SetActive(false);
	}

	public static void Show(OvermapNode overmapNode) {
		instance.overmapNode = overmapNode;
		overmapNode.OfferRecruits();
		instance.Refresh();
		instance.gameObject.SetActive(true);
	}

	private void Refresh() {
		transform.Find("Title").GetComponent<Text>().text = ("" + overmapNode.type).ToUpper();
		transform.Find("Garrison").GetComponent<Text>().text = Localization.GetString(Localization.Key.Garrison) + ": " + overmapNode.GetArmy().soldierAmount;
		transform.Find("Warning").GetComponent<Text>().text = "";
		Transform recruits = transform.Find("Recruits");
		MyUtils.DestroyChildren(recruits);

		cursorMenu = new CursorMenu();
		int count = overmapNode.heroRecruitInfoList.Count;
		for (int i = 0; i < count; i++) {
			Hero_Recruit_Info recruitInfo = overmapNode.heroRecruitInfoList[i];
			Hero_Info heroInfo = recruitInfo.heroInfo;
			Transform entry = Instantiate(pfEntry, recruits);
			entry.name = "Recruit_" + i;
			entry.gameObject.SetActive(true);
			entry.Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Recruit).ToUpper() + " " + Localization.GetString(Localization.Key.RecruitOffer, heroInfo.GetName().ToUpper(), heroInfo.level, heroInfo.levelHealth, heroInfo.levelDefense, heroInfo.levelSpeed, heroInfo.levelAttack, recruitInfo.soldierAmount, recruitInfo.cost);
			GameObject background = entry.Find("Background").gameObject;
			cursorMenu.AddCursorAction(i, (i + count - 1) % count, (i + 1) % count, -1, -1, () => background.SetActive(false), () => background.SetActive(true), () => Recruit(recruitInfo));
		}
		cursorMenu.SetupDirections();
		cursorMenu.SelectFirstAction();
	}

	/// <summary>
	/// The knight joins the player's side on the overmap where it was offered, and the offer is gone.
	/// </summary>
	private void Recruit(Hero_Recruit_Info recruitInfo) {
		if (GameState.gold < recruitInfo.cost) {
			transform.Find("Warning").GetComponent<Text>().text = Localization.GetString(Localization.Key.NotEnoughGold).ToUpper();
			return;
		}
		GameState.AddGold(-recruitInfo.cost);
		overmapNode.heroRecruitInfoList.Remove(recruitInfo);
		Overmap.NewFriendlyHero(new Overmap_Hero(overmapNode, recruitInfo));
		Refresh();
	}

	private void Update() {
		cursorMenu.Update();
		if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
			gameObject.SetActive(false);
			OvermapControls.isEnabled = true;
		}
	}
}
