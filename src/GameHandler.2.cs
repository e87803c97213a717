// A piece of GameHandler.cs: lines that the build needs while GameHandler.cs itself is not in it yet. Delete it when GameHandler.cs comes in.
using UnityEngine;

public class GameHandler : MonoBehaviour {
    public static string version = "1.00";
}
