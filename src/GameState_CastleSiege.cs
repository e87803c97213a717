/// <summary>
/// A castle battle is a siege: the castle falls only once the attackers hold every capture point. Taking
/// a point broadcasts CapturePointTaken, so GameHandler tests the end again when the last one falls.
/// </summary>
public static class GameState_CastleSiege {

	private static bool isSiege;

	public static void Init() {
		isSiege = GameHandler.overmapNode.type == OvermapNode.Type.Castle;
	}

	public static bool IsSiegeOver() {
		if (!isSiege) return true;
		foreach (CapturePoint capturePoint in CapturePoint.instanceList) {
			if (capturePoint.IsEnemy() == GameHandler.overmapNode.IsEnemy()) return false;
		}
		return true;
	}
}
