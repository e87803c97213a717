/// <summary>
/// The battle's clock: whole game seconds since the battle began.
/// </summary>
public static class Clock {

	private static int seconds;

	/// <summary>
	/// Runs after FunctionPeriodic.Init_Static, which drops the previous battle's clock.
	/// </summary>
	public static void Init() {
		seconds = 0;
		FunctionPeriodic.NewFunc(() => seconds++, 1f);
	}

	public static int GetSeconds() {
		return seconds;
	}
}
