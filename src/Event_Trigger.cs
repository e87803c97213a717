namespace myNameSpace {

	/// <summary>
	/// What an Event_Speaker broadcast is about.
	/// </summary>
	public enum Event_Trigger {
		/// <summary>
		/// Values are implicit ints in declaration order, so inserting or reordering members
		/// changes the value of every later member.
		/// </summary>
		Time_Tick_10,
		Time_10FPS_Unscaled,
		First_Tick,
		First_Tick_Late,
		Map_Time_Over,
		UnitDied,
		UnitDied_By,
		UnitDied_ByHero,
		UnitDied_ByPlayer,
		Hero_Died,
		CapturePointTaken,
		Building_DamagedToDeath,
		Castle_TakenOver,
		Overmap_Battle_Start,
		Overmap_Battle_End,
		Overmap_BuildingSpawned,
		Overmap_BuildingDiedInOvermapBattle,
		Overmap_ConvoySpawned,
		Overmap_ConvoyReachedDestination,
		Overmap_ConvoyDiedInOvermapBattle,
		Overmap_HeroSpawned,
		Overmap_HeroReinforcedNode,
		Overmap_RoamerSpawned,
		Overmap_RoamerReinforcedNode,
		Overmap_RoamerDiedInOvermapBattle,
		Overmap_RockSpawned,
		Overmap_RockDestroyed,
	}
}
