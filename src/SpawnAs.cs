/// <summary>
/// Which side may use a workshop item; Both comes first, so an item that names neither side is for both.
/// </summary>
public enum SpawnAs {
	Both,
	Friendly,
	Enemy,
}
