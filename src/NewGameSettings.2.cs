// A piece of NewGameSettings.cs: lines that the build needs while NewGameSettings.cs itself is not in it yet. Delete it when NewGameSettings.cs comes in.
using UnityEngine;

public class NewGameSettings : MonoBehaviour
{
    public static bool preSelect_Workshop = true;
}
