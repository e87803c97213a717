/// <summary>
/// The game's side of the Twitch chat: new knights take the names of chatters while a channel is set.
/// </summary>
public static class TwitchIrc_Single {

	public static bool IsEnabled() {
		return TwitchIrc.instance != null && !string.IsNullOrEmpty(Options.Twitch_ChannelName);
	}

	/// <summary>
	/// The next chatter's name not yet given to a knight, or null.
	/// </summary>
	public static string GetKnightUsername() {
		return TwitchIrc.TakeUsername();
	}
}
