using UnityEngine;

/// <summary>
/// A knight fighting in a battle (GameScene); the battle fills it in.
/// </summary>
public class Hero : MonoBehaviour {
}
