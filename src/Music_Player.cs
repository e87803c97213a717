using UnityEngine;
using DarkTonic.MasterAudio;

/// <summary>
/// Plays the background music on the persistent Music_Player object, across scene loads. The tracks
/// are MasterAudio sounds named after the Music members, at the music volume of the options.
/// </summary>
public class Music_Player : MonoBehaviour {

	public enum Music {
		PirateAction,
	}

	public static Music_Player instance;

	private void Awake() {
		instance = this;
	}

	public static void Play(Music music) {
		MasterAudio.PlaySound(music.ToString(), Options.GetAudio(Options.AudioType.Music));
	}
}
