namespace myNameSpace {

	/// <summary>
	/// The animations a unit's body can play; UnitAnimation_Base times them.
	/// </summary>
	public enum UnitAnimType {
		Idle,
		Walk,
		Victory,

		Arrow_Idle,
		Arrow_Walk,
		Arrow_Attack,

		Minion_Attack,
		Minion_Victory,
		Minion_Skill_StunRock,

		Shielder_Idle,
		Shielder_Walk,
		Shielder_Attack,
		Shielder_Victory,
		Shielder_Skill_Charge,

		Stunner_Idle,
		Stunner_Walk,
		Stunner_Attack,

		Hero_Intro,
	}
}
