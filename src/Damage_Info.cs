/// <summary>
/// Holds one integer per target category (player, hero, minion, arrow, shielder, building), each
/// defaulting to 1. Save joins them in that fixed order with the #DAMAGEINFO# separator, and the
/// string constructor, used by Load, parses them back by position, so int.Parse fails on a missing
/// or non-numeric part.
/// </summary>
public class Damage_Info {

	public int player;			// Player
	public int hero;			// all other heros
	public int minion;			// all minions
	public int arrow;			// all arrows
	public int shielder;		// shielder
	public int building;		// all buildings

	public Damage_Info(int player = 1, int hero = 1, int minion = 1, int arrow = 1, int shielder = 1, int building = 1) {
		this.player = player;
		this.hero = hero;
		this.minion = minion;
		this.arrow = arrow;
		this.shielder = shielder;
		this.building = building;
	}

	public Damage_Info(string save) {
		string[] split = MyUtils.SplitString(save, "#DAMAGEINFO#");
		player = int.Parse (split [0]);
		hero = int.Parse (split [1]);
		minion = int.Parse (split [2]);
		arrow = int.Parse (split [3]);
		shielder = int.Parse (split [4]);
		building = int.Parse (split [5]);
	}

	public static string Save_Static(Damage_Info single) {
		return single.Save ();
	}
	public string Save() {
		string[] save = {
			"" + player,
			"" + hero,
			"" + minion,
			"" + arrow,
			"" + shielder,
			"" + building
		};
		return string.Join ("#DAMAGEINFO#", save);
	}

	public static Damage_Info Load(string save) {
		return new Damage_Info (save);
	}
}
