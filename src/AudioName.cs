/// <summary>
/// These static strings are the clip names that AudioManagementSystem's play methods match against
/// each AudioData entry's name in the chosen database. A helper finds a sound only when the string
/// here equals an entry's name exactly, so changing a value means renaming the matching database
/// entry too. The letter prefixes follow the database groups used by the helpers: A for hero, B for
/// monster, C for UI, D for dungeon and E for skills. The fields are static but not readonly, so
/// code elsewhere can reassign them at runtime.
/// </summary>
public static class AudioName
{
	public static string TOWN_BGM = "TownBGM";
	public static string DUNGEON_BGM = "DungeonBGM";

	public static string A1_SWORD_ATTACK = "A1_Sword_Attack";
	public static string A2_BOW_ATTACK = "A2_Bow_Attack";
	public static string A3_STAFF_ATTACK = "A3_Staff_Attack";
	public static string A4_DEFENSE = "A4_Defense";
	public static string A5_BEING_HIT = "A5_BeingHit";
	public static string A6_WEAPON_BROKEN = "A6_WeaponBroken";

	public static string B1_PUNCH = "B1_Punch";
	public static string B2_THROW = "B2_Throw";
	public static string B3_BEINGHIT = "B3_BeingHit";
	public static string B4_DIE = "B4_Die";
	public static string B5_WALK = "B5_Walk";

	public static string C1_SELECT = "C1_Select";
	public static string C2_RELEASE = "C2_Release";
	public static string C3_CHAIN_UP = "C3_Chain_Up";
	public static string C4_CHAIN_DOWN = "C3_Chain_Down";

	public static string D1_WIN = "D1_CompleteDungeon(Victory)"; 
	public static string D2_LOSE = "D2_FailDungeon(Lose)";
	public static string D3_BGM = "D3_DungeonBGM";
	
	public static string E1_BASH = "E1_Bash";
	public static string E2_KNOCKBACK = "E2_Knockback";
	public static string E3_BLEED = "E3_Bleed";
	public static string E4_CRESCENTSLASH = "E4_CrescentSlash";
	public static string E5_DOUBLESLASH = "E5_DoubleSlash";
	public static string E6_STEAL = "E6_Steal";
	public static string E7_FIREBALL = "E7_Fireball";
	public static string E8_GUST = "E8_Gust";
	public static string E9_EARTHSPIKE = "E9_EarthSpike";
	public static string E10_FOOTTRAP = "E10_FootTrap";
	public static string E11_PIERCE = "E11_Pierce";
	public static string E12_BLINDINGARROW = "E12_BlindingArrow";
	public static string E13_ICEWALL = "E13_IceWall";
	public static string E14_FATALSHOT = "E14_FatalShot";
	public static string E15_SHADOWWALK = "E15_ShadowWalk";
	public static string E16_ENDURE = "E16_Endure";
}
