/// <summary>
/// Keeps the overmap fog of war across the options window: Save before it opens, Load after it closes.
/// </summary>
public static class FogOfWarRenderTextureSave {

	// The build has no fog-of-war texture (Overmap and OvermapHandler expose none), so there is nothing to copy.
	public static void Save() {
	}

	public static void Load() {
	}
}
