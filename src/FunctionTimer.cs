using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Calls a function once after a delay. Timers are driven from Dont_Destroy_Creator's update, so they
/// run across scene loads; Init_Static clears them.
/// </summary>
public class FunctionTimer {

	private static List<FunctionTimer> timerList;
	private static bool isHooked = false;

	public static void Init_Static() {
		timerList = new List<FunctionTimer>();
		if (!isHooked) {
			isHooked = true;
			Dont_Destroy_Creator.updateFunc += Update_Static;
		}
	}

	private static void Update_Static() {
		foreach (FunctionTimer functionTimer in timerList.ToArray()) {
			functionTimer.timer -= functionTimer.useUnscaledDeltaTime ? Time.unscaledDeltaTime : Time.deltaTime;
			if (functionTimer.timer <= 0f) {
				timerList.Remove(functionTimer);
				functionTimer.action();
			}
		}
	}

	public static FunctionTimer NewTimer(MyUtils.DelVoid action, float timer) {
		return NewTimer(action, timer, string.Empty, false, false);
	}

	public static FunctionTimer NewTimer(MyUtils.DelVoid action, float timer, bool useUnscaledDeltaTime) {
		return NewTimer(action, timer, string.Empty, useUnscaledDeltaTime, false);
	}

	/// <summary>
	/// A named timer; with stopAllWithSameName the pending timers of that name are dropped first.
	/// </summary>
	public static FunctionTimer NewTimer(MyUtils.DelVoid action, float timer, string name, bool useUnscaledDeltaTime, bool stopAllWithSameName) {
		if (stopAllWithSameName) StopAllTimer(name);
		FunctionTimer functionTimer = new FunctionTimer(action, timer) { name = name, useUnscaledDeltaTime = useUnscaledDeltaTime };
		timerList.Add(functionTimer);
		return functionTimer;
	}

	public static void StopAllTimer(string name) {
		timerList.RemoveAll(functionTimer => functionTimer.name == name);
	}

	/// <summary>
	/// Same as NewTimer: action runs once after the delay.
	/// </summary>
	public static FunctionTimer NewFunc(MyUtils.DelVoid action, float timer) {
		return NewTimer(action, timer);
	}

	private MyUtils.DelVoid action;
	private float timer;
	private string name;
	private bool useUnscaledDeltaTime;

	private FunctionTimer(MyUtils.DelVoid action, float timer) {
		this.action = action;
		this.timer = timer;
	}
}
