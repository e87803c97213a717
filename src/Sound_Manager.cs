using UnityEngine;
using DarkTonic.MasterAudio;
using myNameSpace;

/// <summary>
/// Plays the game's sounds through MasterAudio. The volume is read from Options each time a sound
/// plays, since Init runs before Options.init.
/// </summary>
public static class Sound_Manager {

	public static bool isInit = false;

	public static void Init() {
		isInit = true;
	}

	public static void PlaySound(Sound sound) {
		MasterAudio.PlaySound(sound.ToString(), Options.GetAudio(Options.AudioType.Sound));
	}

	public static void PlaySound(Sound sound, Vector3 position) {
		MasterAudio.PlaySound3DAtVector3(sound.ToString(), position, Options.GetAudio(Options.AudioType.Sound));
	}
}
