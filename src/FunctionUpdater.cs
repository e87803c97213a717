using System;
using System.Collections.Generic;

/// <summary>
/// Runs a function every frame until it returns true. Updaters are driven from Dont_Destroy_Creator's
/// update, so they run across scene loads; Init_Static clears them.
/// </summary>
public class FunctionUpdater {

	private static List<FunctionUpdater> updaterList = new List<FunctionUpdater>();
	private static bool isHooked = false;

	public static void Init_Static() {
		updaterList = new List<FunctionUpdater>();
	}

	private static void Update_Static() {
		foreach (FunctionUpdater functionUpdater in updaterList.ToArray()) {
			if (functionUpdater.updateFunc()) updaterList.Remove(functionUpdater);
		}
	}

	/// <summary>
	/// With stopAllWithSameName, running updaters of that name are dropped first.
	/// </summary>
	public static FunctionUpdater NewFunc(Func<bool> updateFunc, string name, bool stopAllWithSameName = false) {
		if (!isHooked) {
			isHooked = true;
			Dont_Destroy_Creator.updateFunc += Update_Static;
		}
		if (stopAllWithSameName) updaterList.RemoveAll(updater => updater.name == name);
		FunctionUpdater functionUpdater = new FunctionUpdater(updateFunc, name);
		updaterList.Add(functionUpdater);
		return functionUpdater;
	}

	private Func<bool> updateFunc;
	private string name;

	private FunctionUpdater(Func<bool> updateFunc, string name) {
		this.updateFunc = updateFunc;
		this.name = name;
	}
}
