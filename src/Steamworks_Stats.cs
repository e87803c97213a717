/*
 * Keeps five game counters in static fields, mirrors them to Steam user stats, unlocks
 * achievements and submits best scores to four Steam leaderboards. Start runs its setup once per
 * process, guarded by the static init flag: it asks Steam for current stats and looks up three
 * leaderboards. The replies arrive asynchronously in OnUserStatsReceived, which overwrites the
 * counters, and in OnLeaderboardFindResult, which stores each handle and sets its _set flag.
 * Gameplay code bumps counters with TriggerStats and pushes them with SendAllStats, which also
 * retries any lookup still missing. Static paths that pass instance.OnLeaderboardFindResult need a
 * Steamworks_Stats to have run Start first.
 */
using UnityEngine;
using Steamworks;

public class Steamworks_Stats : MonoBehaviour {


    public enum Stat { UnitKilled, BattleWon, BattleLost, RegionTaken, ComboUsed }
    public enum Leaderboard { MostKillsSingleBattle, MostKillsSingleCombo, MostKillsWithoutTakingDamage, FastestTimeNewGamePlus }
    /// <summary>
    /// OnUserStatsReceived and OnUserStatsStored act only on callbacks whose game ID equals this
    /// value, the running game's.
    /// </summary>
    private static ulong appID { get { return (ulong)new CGameID(SteamUtils.GetAppID()); } }
    /// <summary>
    /// Local running totals; they change only through TriggerStats and OnUserStatsReceived, and
    /// they reach Steam only in SendAllStats.
    /// </summary>
    public static int stat_unitsKilled = 0;
    public static int stat_battlesWon = 0;
    public static int stat_battlesLost = 0;
    public static int stat_regionsTaken = 0;
    public static int stat_combosUsed = 0;
    /// <summary>
    /// Set once Start has registered callbacks and sent its requests; it stays false if Steam was
    /// not initialized, so a later Start tries again.
    /// </summary>
    public static bool init = false;

    /// <summary>
    /// Leaderboard handles filled in by OnLeaderboardFindResult; read each one only when its
    /// matching _set flag below is true.
    /// </summary>
    public static SteamLeaderboard_t lead_mostKillsSingleBatte;
    public static SteamLeaderboard_t lead_mostKillsSingleCombo;
    public static SteamLeaderboard_t lead_mostKillsWithoutTakingDamage;
    public static SteamLeaderboard_t lead_fastestTimeNewGamePlus;

    public static bool lead_mostKillsSingleBatte_set = false;
    public static bool lead_mostKillsSingleCombo_set = false;
    public static bool lead_mostKillsWithoutTakingDamage_set = false;
    public static bool lead_fastestTimeNewGamePlus_set = false;

    /// <summary>
    /// Held in fields so the registration objects stay reachable after the method that created them
    /// returns.
    /// </summary>
    protected Callback<UserStatsReceived_t> m_UserStatsReceived;
    private static Callback<UserStatsStored_t> m_UserStatsStored;
    private CallResult<LeaderboardFindResult_t> LeaderboardFindResult;


    public static Steamworks_Stats instance = null;
    private void Awake() {
    }

    void Start () {
        // instance is updated on every Start, even a repeat one, so the static send and upload
        // paths use the newest component's OnLeaderboardFindResult.
        instance = this;
        if (init) {
            return;
        }
        if (!SteamManager.Initialized) {
            Debug.LogError("SteamInterface startup failed!");
            return;
        }

        // The receive callback is registered before the request, so the reply to
        // RequestCurrentStats has a handler waiting for it.
        m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
        SteamUserStats.RequestCurrentStats();

        SteamAPICall_t h;
        CallResult<LeaderboardFindResult_t> findResult;
        // Each lookup gets its own CallResult bound to the same handler, which tells the replies
        // apart by the returned handle value rather than by which CallResult fired.
        findResult = CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFindResult);
        h = SteamUserStats.FindLeaderboard("mostKillsSingleBatte");
        findResult.Set(h);

        findResult = CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFindResult);
        h = SteamUserStats.FindLeaderboard("mostKillsSingleCombo");
        findResult.Set(h);

        findResult = CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFindResult);
        h = SteamUserStats.FindLeaderboard("mostKillsWithoutTakingDamage");
        findResult.Set(h);
        init = true;
    }
    void OnUserStatsReceived(UserStatsReceived_t pCallback) {
        Debug.Log("value.GameID: "+pCallback.m_nGameID);
        // Only replies for this game with an OK result are used. GetStat then replaces the local
        // counters, so increments made through TriggerStats before this reply arrives are
        // overwritten.
        if (pCallback.m_nGameID == appID) {
            if (pCallback.m_eResult != EResult.k_EResultOK) {
                Debug.LogError("Failed to download stats, " + pCallback.m_eResult);
                return;
            }
            // load stats
            SteamUserStats.GetStat("unitsKilled", out stat_unitsKilled);
            SteamUserStats.GetStat("battlesWon", out stat_battlesWon);
            SteamUserStats.GetStat("battlesLost", out stat_battlesLost);
            SteamUserStats.GetStat("regionsTaken", out stat_regionsTaken);
            SteamUserStats.GetStat("combosUsed", out stat_combosUsed);
        }
    }
    public static void ResetAllStats() {
        // Passing true also clears achievements on Steam. The static counters keep their values,
        // so a later SendAllStats writes them back.
        SteamUserStats.ResetAllStats(true);
    }

    /// <summary>
    /// Changes only the local total; nothing reaches Steam until SendAllStats. Example: with
    /// stat_unitsKilled at 10, TriggerStats(Stat.UnitKilled, 3) leaves it at 13. A negative amount
    /// lowers the counter, and an unknown enum value changes nothing.
    /// </summary>
    public static void TriggerStats(Stat stat, int amount = 1) {

        switch (stat) {
            case Stat.UnitKilled:
                stat_unitsKilled+= amount;
                break;
            case Stat.BattleWon:
                stat_battlesWon+= amount;
                break;
            case Stat.BattleLost:
                stat_battlesLost+= amount;
                break;
            case Stat.RegionTaken:
                stat_regionsTaken+= amount;
                break;
            case Stat.ComboUsed:
                stat_combosUsed+= amount;
                break;
        }
    }

    //Update All stats
    public static void SendAllStats() {
        // Any leaderboard whose handle is still missing gets a fresh lookup here, so regular sends
        // fill in handles that Start did not get.
        if (!lead_mostKillsSingleBatte_set) {
            SteamAPICall_t h;
            CallResult<LeaderboardFindResult_t> LeaderboardFindResult = CallResult<LeaderboardFindResult_t>.Create(instance.OnLeaderboardFindResult);
            h = SteamUserStats.FindLeaderboard("mostKillsSingleBatte");
            LeaderboardFindResult.Set(h);
        }
        if (!lead_mostKillsSingleCombo_set) {
            SteamAPICall_t h;
            CallResult<LeaderboardFindResult_t> LeaderboardFindResult = CallResult<LeaderboardFindResult_t>.Create(instance.OnLeaderboardFindResult);
            h = SteamUserStats.FindLeaderboard("mostKillsSingleCombo");
            LeaderboardFindResult.Set(h);
        }
        if (!lead_mostKillsWithoutTakingDamage_set) {
            SteamAPICall_t h;
            CallResult<LeaderboardFindResult_t> LeaderboardFindResult = CallResult<LeaderboardFindResult_t>.Create(instance.OnLeaderboardFindResult);
            h = SteamUserStats.FindLeaderboard("mostKillsWithoutTakingDamage");
            LeaderboardFindResult.Set(h);
        }
        if (!lead_fastestTimeNewGamePlus_set) {
            SteamAPICall_t h;
            CallResult<LeaderboardFindResult_t> LeaderboardFindResult = CallResult<LeaderboardFindResult_t>.Create(instance.OnLeaderboardFindResult);
            h = SteamUserStats.FindLeaderboard("fastestTimeNewGamePlus");
            LeaderboardFindResult.Set(h);
        }

        // Update stats
        SteamUserStats.SetStat("unitsKilled", stat_unitsKilled);
        SteamUserStats.SetStat("battlesWon", stat_battlesWon);
        SteamUserStats.SetStat("battlesLost", stat_battlesLost);
        SteamUserStats.SetStat("regionsTaken", stat_regionsTaken);
        SteamUserStats.SetStat("combosUsed", stat_combosUsed);
        // The stored-stats callback is registered on the first send and kept in the static field,
        // so later sends reuse it instead of registering again.
        if (m_UserStatsStored == null) m_UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
        // StoreStats uploads the values set above together with any pending achievements; the
        // outcome arrives in OnUserStatsStored.
        SteamUserStats.StoreStats();
    }
    private static void OnUserStatsStored(UserStatsStored_t pCallback) {
        // Only logs failures for this game's stats; success and callbacks for other games pass
        // silently.
        if (pCallback.m_nGameID == appID) {
            if (pCallback.m_eResult != EResult.k_EResultOK) {
                Debug.LogError("Failed to Store stats, " + pCallback.m_eResult);
                return;
            }
        }
    }

    /// <summary>
    /// Reads the current state first, so an already unlocked achievement is not set again and does
    /// not trigger another full stats send.
    /// </summary>
    public static void TryAchievement(string ach) {
        bool status = false;

        SteamUserStats.GetAchievement(ach, out status);
        if (!status)
            Achievement(ach);

        //Gets the state of a specific achievement
        //Need it for achievements that can be locked, since the Steamworks achievement function is a one way trip only
    }

    private static void Achievement(string ach) {
        Debug.Log("Steam Achievement: " + ach);
        // SetAchievement only marks the achievement; the StoreStats inside SendAllStats is what
        // commits it along with the counters.
        SteamUserStats.SetAchievement(ach);
        // Common to call store after achievement
        SendAllStats();
    }

    /// <summary>
    /// Uploads use KeepBest, so Steam keeps the existing entry when the new value does not beat it.
    /// A one-element, zero-filled detail array is sent with each score.
    /// </summary>
    public static void UploadLeaderboardScores(Leaderboard leaderboard, int value) {
        Debug.Log("Uploading leaderboard score: " + leaderboard + " -> " + value);
        switch (leaderboard) {
            case Leaderboard.MostKillsSingleBattle:
                if (lead_mostKillsSingleBatte_set) {
                    SteamAPICall_t h;

                    h= SteamUserStats.UploadLeaderboardScore(lead_mostKillsSingleBatte, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, value, new int[1], 1);
                    CallResult<LeaderboardScoreUploaded_t> LeaderboardScoreUploaded = CallResult<LeaderboardScoreUploaded_t>.Create(OnLeaderboardScoreUploaded);
                    LeaderboardScoreUploaded.Set(h);
                }
                else {
                    // Without a handle this call uploads nothing; it only starts a new lookup for
                    // that board.
                    Debug.Log(leaderboard + " leaderboard not set!");
                    SteamAPICall_t h;
                    CallResult<LeaderboardFindResult_t> LeaderboardFindResult = CallResult<LeaderboardFindResult_t>.Create(instance.OnLeaderboardFindResult);
                    h = SteamUserStats.FindLeaderboard("mostKillsSingleBatte");
                    LeaderboardFindResult.Set(h);
                }
                break;
            case Leaderboard.MostKillsSingleCombo:
                if (lead_mostKillsSingleCombo_set) {
                    SteamAPICall_t h;
                    h = SteamUserStats.UploadLeaderboardScore(lead_mostKillsSingleCombo, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, value, new int[1], 1);
                    CallResult<LeaderboardScoreUploaded_t> LeaderboardScoreUploaded = CallResult<LeaderboardScoreUploaded_t>.Create(OnLeaderboardScoreUploaded);
                    LeaderboardScoreUploaded.Set(h);
                }
                else {
                    Debug.Log(leaderboard + " leaderboard not set!");
                    SteamAPICall_t h;
                    CallResult<LeaderboardFindResult_t> LeaderboardFindResult = CallResult<LeaderboardFindResult_t>.Create(instance.OnLeaderboardFindResult);
                    h = SteamUserStats.FindLeaderboard("mostKillsSingleCombo");
                    LeaderboardFindResult.Set(h);
                }
                break;
            case Leaderboard.MostKillsWithoutTakingDamage:
                if (lead_mostKillsWithoutTakingDamage_set) {
                    SteamAPICall_t h;
                    h = SteamUserStats.UploadLeaderboardScore(lead_mostKillsWithoutTakingDamage, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, value, new int[1], 1);
                    CallResult<LeaderboardScoreUploaded_t> LeaderboardScoreUploaded = CallResult<LeaderboardScoreUploaded_t>.Create(OnLeaderboardScoreUploaded);
                    LeaderboardScoreUploaded.Set(h);
                }
                else {
                    Debug.Log(leaderboard + " leaderboard not set!");
                    SteamAPICall_t h;
                    CallResult<LeaderboardFindResult_t> LeaderboardFindResult = CallResult<LeaderboardFindResult_t>.Create(instance.OnLeaderboardFindResult);
                    h = SteamUserStats.FindLeaderboard("mostKillsWithoutTakingDamage");
                    LeaderboardFindResult.Set(h);
                }
                break;
            case Leaderboard.FastestTimeNewGamePlus:
                if (lead_fastestTimeNewGamePlus_set) {
                    SteamAPICall_t h;
                    h = SteamUserStats.UploadLeaderboardScore(lead_fastestTimeNewGamePlus, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, value, new int[1], 1);
                    CallResult<LeaderboardScoreUploaded_t> LeaderboardScoreUploaded = CallResult<LeaderboardScoreUploaded_t>.Create(OnLeaderboardScoreUploaded);
                    LeaderboardScoreUploaded.Set(h);
                }
                else {
                    Debug.Log(leaderboard + " leaderboard not set!");
                    SteamAPICall_t h;
                    CallResult<LeaderboardFindResult_t> LeaderboardFindResult = CallResult<LeaderboardFindResult_t>.Create(instance.OnLeaderboardFindResult);
                    h = SteamUserStats.FindLeaderboard("fastestTimeNewGamePlus");
                    LeaderboardFindResult.Set(h);
                    // Only this case retries. It hands FunctionTimer.NewFunc a delegate that
                    // repeats the same upload with a .5f argument. If the handle is still missing
                    // at that point, the repeat starts another lookup and schedules itself again.
                    FunctionTimer.NewFunc(delegate {
                        UploadLeaderboardScores(leaderboard, value);
                        return;
                    }, .5f);
                }
                break;
        }
    }

    /// <summary>
    /// Maps a handle back to its enum by comparing it with the stored handles in order; a handle
    /// that matches none falls through to MostKillsSingleBattle.
    /// </summary>
    private static Leaderboard GetLeaderboard(SteamLeaderboard_t lead) {
        if (lead == lead_mostKillsSingleBatte) {
            return Leaderboard.MostKillsSingleBattle;
        }else if (lead == lead_mostKillsSingleCombo) {
            return Leaderboard.MostKillsSingleCombo;
        }else if(lead == lead_mostKillsWithoutTakingDamage) {
            return Leaderboard.MostKillsWithoutTakingDamage;
        }else if(lead == lead_fastestTimeNewGamePlus) {
            return Leaderboard.FastestTimeNewGamePlus;
        }else {
            return Leaderboard.MostKillsSingleBattle;
        }
    }
    private static void OnLeaderboardScoreUploaded(LeaderboardScoreUploaded_t pCallback, bool bIOFailure) {
        // m_bSuccess and m_bScoreChanged are byte flags, so they are compared with 1 rather than
        // used as bools.
        if (pCallback.m_bSuccess == 1) {
            Debug.Log("Leaderboard " + GetLeaderboard(pCallback.m_hSteamLeaderboard) + "; Score submit: " + pCallback.m_nScore + "; Score changed: " + (pCallback.m_bScoreChanged == 1));
        }
        else {
            Debug.Log("Leaderboard submit failed!");
        }
    }

    private void OnLeaderboardFindResult(LeaderboardFindResult_t pCallback, bool bIOFailure) {
        if (!bIOFailure && pCallback.m_bLeaderboardFound != 0) {
            // The handle is matched by its string form against fixed handle values. A board found
            // under any other handle is accepted by Steam but never stored here, and its _set flag
            // stays false.
            switch (pCallback.m_hSteamLeaderboard.ToString()) {
                case "1902321":
                    lead_mostKillsSingleBatte= pCallback.m_hSteamLeaderboard;
                    lead_mostKillsSingleBatte_set = true;
                    Debug.Log("lead_mostKillsSingleBatte Leaderboard initialized");
                    break;
                case "1902320":
                    lead_mostKillsSingleCombo = pCallback.m_hSteamLeaderboard;
                    lead_mostKillsSingleCombo_set = true;
                    Debug.Log("lead_mostKillsSingleCombo Leaderboard initialized");
                    break;
                case "1902322":
                    lead_mostKillsWithoutTakingDamage = pCallback.m_hSteamLeaderboard;
                    lead_mostKillsWithoutTakingDamage_set = true;
                    Debug.Log("lead_mostKillsWithoutTakingDamage Leaderboard initialized");
                    break;
                case "1951188":
                    lead_fastestTimeNewGamePlus = pCallback.m_hSteamLeaderboard;
                    lead_fastestTimeNewGamePlus_set = true;
                    Debug.Log("lead_fastestTimeNewGamePlus Leaderboard initialized");
                    break;
            }
        }else {
            // On an I/O failure or a board that was not found, the flags are logged and the _set
            // flag stays false, so SendAllStats or UploadLeaderboardScores will look the board up
            // again.
            Debug.Log(bIOFailure + " " + pCallback.m_bLeaderboardFound);
        }
    }
}
