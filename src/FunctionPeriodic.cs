using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Calls a function every period seconds of game time. Driven from Dont_Destroy_Creator's update;
/// Init_Static clears them at the start of each battle.
/// </summary>
public class FunctionPeriodic {

	private static List<FunctionPeriodic> periodicList = new List<FunctionPeriodic>();
	private static bool isHooked = false;

	public static void Init_Static() {
		periodicList = new List<FunctionPeriodic>();
		if (!isHooked) {
			isHooked = true;
			Dont_Destroy_Creator.updateFunc += Update_Static;
		}
	}

	private static void Update_Static() {
		foreach (FunctionPeriodic functionPeriodic in periodicList.ToArray()) {
			functionPeriodic.timer -= Time.deltaTime;
			if (functionPeriodic.timer <= 0f) {
				functionPeriodic.timer += functionPeriodic.period;
				functionPeriodic.action();
			}
		}
	}

	public static FunctionPeriodic NewFunc(MyUtils.DelVoid action, float period) {
		FunctionPeriodic functionPeriodic = new FunctionPeriodic(action, period);
		periodicList.Add(functionPeriodic);
		return functionPeriodic;
	}

	private MyUtils.DelVoid action;
	private float period;
	private float timer;

	private FunctionPeriodic(MyUtils.DelVoid action, float period) {
		this.action = action;
		this.period = period;
		timer = period;
	}
}
