// A piece of Overmap.cs: lines that the build needs while Overmap.cs itself is not in it yet. Delete it when Overmap.cs comes in.
public static class Overmap {

	private static bool isInit = false;

	public static bool AlreadyRanInit() {
		return isInit;
	}

	public static void ResetInit() {
		isInit = false;
		GameState.ResetInit();
		OvermapFeed.ResetInit();
		GameState_Stats.Init();
	}
}
