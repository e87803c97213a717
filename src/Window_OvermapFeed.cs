using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The overmap's news: the last few OvermapFeed entries, one line each, newest last. It stays on
/// screen and is redrawn whenever an entry is added.
/// </summary>
public class Window_OvermapFeed : MonoBehaviour {

	private static Window_OvermapFeed instance;

	private const int LINE_COUNT = 5;

	private void Awake() {
		// Without the main menu's init the scene goes back to the boot scene and the feed is not set up.
		if (!MainMenuHandler.alreadyInit) return;
		instance = this;
		Refresh();
	}

	/// <summary>
	/// Does nothing when the window is not in the scene (in GameScene, or once it is destroyed).
	/// </summary>
	public static void Refresh_Static() {
		if (instance == null) return;
		instance.Refresh();
	}

	private void Refresh() {
		int first = Mathf.Max(0, OvermapFeed.singleList.Count - LINE_COUNT);
		for (int i = 0; i < LINE_COUNT; i++) {
			int index = first + i;
			string text = index < OvermapFeed.singleList.Count ? GetText(OvermapFeed.singleList[index]) : "";
			transform.Find("Line_" + i).GetComponent<Text>().text = text;
		}
	}

	private static string GetSide(bool isEnemy) {
		return Localization.GetString(isEnemy ? Localization.Key.Enemy : Localization.Key.Friendly);
	}

	private static string GetText(OvermapFeed.Single single) {
		switch (single.type) {
		default:
		case OvermapFeed.Type.CastleTaken: {
			OvermapNode overmapNode = (single as OvermapFeed.Single_CastleTaken).overmapNode;
			return Localization.GetString(overmapNode.IsEnemy() ? Localization.Key.CastleTakenByEnemy : Localization.Key.CastleTakenByFriendlies);
		}
		case OvermapFeed.Type.NodeDestroyed: {
			OvermapNode overmapNode = (single as OvermapFeed.Single_NodeDestroyed).overmapNode;
			return Localization.GetString(Localization.Key.NodeDestroyed, GetSide(overmapNode.IsEnemy()), overmapNode.type);
		}
		case OvermapFeed.Type.NodeRepaired: {
			OvermapNode overmapNode = (single as OvermapFeed.Single_NodeRepaired).overmapNode;
			return Localization.GetString(Localization.Key.NodeRepaired, GetSide(overmapNode.IsEnemy()), overmapNode.type);
		}
		case OvermapFeed.Type.UnitDied: {
			OvermapFeed.Single_UnitDied unitDied = single as OvermapFeed.Single_UnitDied;
			string text = Localization.GetString(Localization.Key.UnitDefeated, GetSide(unitDied.overmapBattleable.IsEnemy()), Window_MultipleActions.GetName(unitDied.overmapBattleable));
			if (unitDied.attackers.Count > 0) text = Localization.GetString(Localization.Key.UnitDefeatedBy, text, Window_MultipleActions.GetName(unitDied.attackers[0]));
			return text;
		}
		}
	}
}
