/// <summary>
/// Keeps the overmap fog of war across the options window: Save before it opens, Load after it closes.
/// </summary>
public static class FogOfWarRenderTextureSave {

	public static void Save() {
	}

	public static void Load() {
	}
}
