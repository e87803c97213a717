using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

/// <summary>
/// Broadcasts game events to named listeners; a listener added again under the same name replaces
/// the old one. It also broadcasts Time_Tick_10 every ten game seconds and Time_10FPS_Unscaled ten
/// times a real second.
/// </summary>
public static class Event_Speaker {

	public delegate void DelListener(Event_Trigger trigger, object obj);

	private static Dictionary<string, DelListener> listenerDic = new Dictionary<string, DelListener>();
	private static bool isHooked = false;
	private static float tickTimer;
	private static float tickTimerUnscaled;

	public static void Add_Listener(DelListener listener, string name) {
		listenerDic[name] = listener;
		if (!isHooked) {
			isHooked = true;
			Dont_Destroy_Creator.updateFunc += Update;
		}
	}

	public static void Reset_Listeners() {
		listenerDic.Clear();
	}

	/// <summary>
	/// One argument reaches the listeners as it is, several as an object array.
	/// </summary>
	public static void Broadcast(Event_Trigger trigger, params object[] objs) {
		object obj = (objs != null && objs.Length == 1) ? objs[0] : objs;
		foreach (DelListener listener in new List<DelListener>(listenerDic.Values)) {
			listener(trigger, obj);
		}
	}

	private static void Update() {
		tickTimer -= Time.deltaTime;
		if (tickTimer <= 0f) {
			tickTimer += 10f;
			Broadcast(Event_Trigger.Time_Tick_10);
		}
		tickTimerUnscaled -= Time.unscaledDeltaTime;
		if (tickTimerUnscaled <= 0f) {
			tickTimerUnscaled += .1f;
			Broadcast(Event_Trigger.Time_10FPS_Unscaled);
		}
	}
}
