/// <summary>
/// Plays the game's sounds through MasterAudio. Volumes are read from Options each time a sound plays,
/// since Init runs before Options.init.
/// </summary>
public static class Sound_Manager {

	public static bool isInit = false;

	public static void Init() {
		isInit = true;
	}
}
