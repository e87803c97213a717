// A piece of OvermapFeed.cs: lines that the build needs while OvermapFeed.cs itself is not in it yet. Delete it when OvermapFeed.cs comes in.
public static class OvermapFeed {
    /// <summary>
    /// Guards Init so the list is created once; ResetInit lets the next Init start an empty feed.
    /// </summary>
    private static bool isInit = false;

    public static void ResetInit() {
        isInit = false;
    }
}
