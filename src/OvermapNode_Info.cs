using System;

/// <summary>
/// The authored data of one node marker on the map prefab.
/// </summary>
[Serializable]
public class OvermapNode_Info {

	public OvermapNode.Type type;
	public bool isEnemy;
	public OvermapNode.NodeMap nodeMap;
	public int armySoldierAmountMin;
	public int armySoldierAmountMax;
	public int goldAmountMin;
	public int goldAmountMax;
	public int difficulty;

	/// <summary>
	/// The player's hideout: friendly, room for 50 soldiers, no gold.
	/// </summary>
	public static OvermapNode_Info GetHideoutNodeInfo() {
		OvermapNode_Info info = new OvermapNode_Info();
		info.type = OvermapNode.Type.Hideout;
		info.isEnemy = false;
		info.nodeMap = OvermapNode.NodeMap.Wilderness_1;
		info.armySoldierAmountMin = 0;
		info.armySoldierAmountMax = 50;
		return info;
	}
}
