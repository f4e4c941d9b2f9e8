/// <summary>
/// The achievement counters that InGameMenu keeps.
/// </summary>
public enum ACHIVEMENT_KIND {
	POLICE_WRECKED,
	PASSERBY_KILLED,
	CAR_WRECKED,
	JUMP_COUNT
}
