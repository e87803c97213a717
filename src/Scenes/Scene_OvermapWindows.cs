using UnityEngine;

/// <summary>
/// The overmap's windows under the Overmap scene's canvas. Each panel is active so its Awake sets
/// the window's instance (and hides it, except the feed, which stays on screen).
/// </summary>
public static class Scene_OvermapWindows {

	public static void Build(Transform canvas) {
		GameObject battle = SceneUI.Panel(canvas, "OvermapWindow_Battle");
		SceneUI.Label(battle.transform, "Title");
		SceneUI.Label(battle.transform, "Attackers");
		SceneUI.Label(battle.transform, "Defenders");
		SceneUI.Entry(battle.transform, "Attack");
		SceneUI.Entry(battle.transform, "Cancel");
		// Added after the children: with the panel active, Awake runs inside AddComponent and must
		// already find them by name.
		battle.AddComponent<OvermapWindow_Battle>();

		GameObject nodeInfo = SceneUI.Panel(canvas, "Window_NodeInfo");
		SceneUI.Label(nodeInfo.transform, "Title");
		SceneUI.Label(nodeInfo.transform, "Garrison");
		SceneUI.Panel(nodeInfo.transform, "Recruits");
		SceneUI.Label(nodeInfo.transform, "Warning");
		GameObject recruit = SceneUI.Entry(nodeInfo.transform, "RecruitTemplate");
		recruit.SetActive(false);
		// pfEntry is set after AddComponent returns, so it is still null while Window_NodeInfo's
		// Awake runs.
		nodeInfo.AddComponent<Window_NodeInfo>().pfEntry = recruit.transform;

		GameObject multipleActions = SceneUI.Panel(canvas, "Window_MultipleActions");
		SceneUI.Label(multipleActions.transform, "Title");
		SceneUI.Panel(multipleActions.transform, "Entries");
		GameObject entry = SceneUI.Entry(multipleActions.transform, "EntryTemplate");
		entry.SetActive(false);
		multipleActions.AddComponent<Window_MultipleActions>().pfEntry = entry.transform;

		GameObject message = SceneUI.Panel(canvas, "Window_Message");
		SceneUI.Label(message.transform, "Text");
		message.AddComponent<Window_Message>();

		GameObject feed = SceneUI.Panel(canvas, "Window_OvermapFeed");
		// Five lines, Line_0 to Line_4.
		for (int i = 0; i < 5; i++) {
			SceneUI.Label(feed.transform, "Line_" + i);
		}
		feed.AddComponent<Window_OvermapFeed>();

		GameObject upgrades = SceneUI.Panel(canvas, "Window_PlayerUpgrades_2");
		// These names must match the Find calls in Window_PlayerUpgrades_2.Show, since a missing
		// child makes Find return null.
		SceneUI.Label(upgrades.transform, "Speed");
		SceneUI.Label(upgrades.transform, "Gold");
		SceneUI.Label(upgrades.transform, "Soldiers");
		upgrades.AddComponent<Window_PlayerUpgrades_2>();

		GameObject buildingInfo = SceneUI.Panel(canvas, "Window_BuildingInfo");
		SceneUI.Label(buildingInfo.transform, "Title");
		SceneUI.Label(buildingInfo.transform, "Description");
		SceneUI.Entry(buildingInfo.transform, "Wait");
		SceneUI.Entry(buildingInfo.transform, "Back");
		buildingInfo.AddComponent<Window_BuildingInfo>();

		GameObject questionDialog = SceneUI.Panel(canvas, "Window_QuestionDialog");
		SceneUI.Label(questionDialog.transform, "Text");
		// Window_QuestionDialog looks these up as Yes and No, each with Text and Background
		// children.
		SceneUI.Entry(questionDialog.transform, "Yes");
		SceneUI.Entry(questionDialog.transform, "No");
		questionDialog.AddComponent<Window_QuestionDialog>();
	}
}
