/*
 * Bootstraps global services once: the first instance to wake sets frame rate, time scale, culture
 * and cursor, initializes the subsystems, and adds persistent Steam, stats and chat components
 * plus a music player, while later copies destroy themselves. Its Update and LateUpdate then run
 * the static hooks each frame.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Threading;

public class Dont_Destroy_Creator : MonoBehaviour {

	public static Dont_Destroy_Creator instance = null;
	public static bool created = false;

	public static GameObject bitmapFont_20000;

	void Awake() {
		if (created) {
			Destroy (gameObject);
		} else {
			Application.targetFrameRate = -1;
            Time.timeScale = 1f;
			Screen.showCursor = false;

			// Fixing the culture makes number parsing and formatting follow the same rules on
			// every machine.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
			Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");

			Debug.Log ("Dont_Destroy_Creator.Init();");
			Debug.Log ("OS:" + Application.platform + " Version: " + GameHandler.version);

			instance = this;
			gameObject.AddComponent<Dont_Destroy_On_Load> ();

			Localization.Init ();
			Save_Load_Handler.Init ();
			UnitSkeleton.Init_Static ();
			InputHandler.Init ();
			Sound_Manager.Init ();
			Options.init ();
			FunctionTimer.Init_Static ();
			TimeScaleManager.Init ();

			GameSettings.Global_Init ();

			gameObject.AddComponent<SteamManager> ();
			gameObject.AddComponent<Steamworks_Stats> ();
			gameObject.AddComponent<TwitchIrc> ();

			GameObject go = new GameObject ();
			go.name = "Music_Player";
			go.AddComponent<Dont_Destroy_On_Load> ();
			go.AddComponent<Music_Player> ();

			created = true;
		}
	}

	void Update() {
		if (updateFunc != null) {
			updateFunc ();
		}
		if (mainThreadCaller != null) {
			// The caller is cleared before it runs, so a delegate that queues another one
			// schedules it for the next frame instead of losing it.
			MyUtils.DelVoid del = mainThreadCaller;
			mainThreadCaller = null;
			del ();
		}
	}

	void LateUpdate() {
		if (lateUpdateFunc != null) lateUpdateFunc ();
	}

	public static MyUtils.DelVoid updateFunc;
	public static MyUtils.DelVoid lateUpdateFunc;

	public static MyUtils.DelVoid mainThreadCaller;

}
