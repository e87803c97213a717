namespace myNameSpace {

	/// <summary>
	/// The game's sound effects, played by Sound_Manager.
	/// </summary>
	public enum Sound {
		Arrow_Deflect,
		Arrow_Fire,
		Arrow_Hit,
		BulletTime_In,
		BulletTime_Out,
		ComboButton,
		Countered,
		Minion_Dead,
		Minion_Sword,
		Open_Map,
		Sword_Hit,
		Sword_Kill,
		Sword_Wrong,
	}
}
