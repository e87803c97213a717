// A piece of GameHandler.cs: lines that the build needs while GameHandler.cs itself is not in it yet. Delete it when GameHandler.cs comes in.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameHandler : MonoBehaviour {
    public static GameHandler instance;
    public static string[] prevVersions = new string[] { "0.01", "0.02", "0.03", "0.04", "0.05", "0.06", "0.07", "0.08", "0.09", "0.10", "0.11", "0.12", "0.13", "0.14", "0.15", "0.16", "0.17", "0.17a", "0.17b", "0.18", "0.18a", "0.19", "0.19a" };
    public static string version = "1.00";

    public static float overmapTimerModifier = .13f;
    /// <summary>
    /// Layer bit masks. 256 is bit 8, 16384 is bit 14, the next mask is every bit except 14, and
    /// 4352 is bits 8 and 12.
    /// </summary>
    public static int layerMaskObstacles = 256;
    public static int layerMaskObjects = 16384;
    public static int layerMaskExceptObjects = ~(1 << 14);

    public static OvermapNode overmapNode;
    public static MapArmiesFighting mapArmiesFighting;

    /// <summary>
    /// Places a hero who arrives in the middle of a battle, shows the arrival message, and then
    /// resizes the squads for the larger army.
    /// </summary>
    public void HeroJoinedBattle(Overmap_Hero hero) {
        // The battle scene, where an instance exists, comes in with GameHandler.cs itself.
        throw new NotImplementedException("GameScene");
    }

    public static bool IsBattleActive() {
        return Application.loadedLevelName == "GameScene";
    }

    public static List<string> GetPreviousSaveVersions() {
        return GetPreviousSaveVersions(SaveLoad.saveVersion);
    }

    /// <summary>
    /// Returns testVersion and every version listed after it in prevVersions. If testVersion is not
    /// listed, the list is empty.
    /// </summary>
    public static List<string> GetPreviousSaveVersions(string testVersion) {
        List<string> returningList = new List<string>();
        bool foundVersion = false;
        foreach (string prevVersion in prevVersions) {
            if (prevVersion == testVersion) {
                foundVersion = true;
            }

            if (foundVersion) {
                returningList.Add(prevVersion);
            }
        }

        return returningList;
    }

}
