using UnityEngine;

public class StageData : ScriptableObject {

	public enum RoomType  {
		SMALL = 0,
		BIG
	}

	/// <summary>
	/// Inclusive-looking min and max pair; keep minimumAmount no greater than maximumAmount.
	/// </summary>
	[System.Serializable]
	public class AmountRange {
		public int minimumAmount;
		public int maximumAmount;
	}

	[System.Serializable]
	public class DroppableItem {
		public int itemId;
		/// <summary>
		/// Rate per item entry, kept separate from the category chances below.
		/// </summary>
		public float dropRate;
	}

	public int stageIndex;

	public string stageName = string.Empty;

	// Bit break down of stage branch indicator
	//	bit:	7	6	5	4	3	2	1	0
	//		 extra8  |unlock|deadEnd|switch|extra4 |extra2 |extra1 |next
	// Stage branches are player choices that appeared after a stage is completed with the following conditions
	//
	//	1. Check still has next branch indicator, if not next stage is determined.
	//	   Else, check next branch condition.
	//	   If current branch is a dead end, set next stage is determined
	// 
	//	2. If it is branch unlock condition, increases branch counter by one
	//
	//	3. Repeat step 2 until the value of counter equals to branching amount
	//
	//	4. Determine next stage or dead end from the conditions indicator
	public int[] stageBranches;

	public RoomType stageRoomType;

	public uint bossMonsterId;

	/// <summary>
	/// Pool of regular monster ids; the boss id is held apart in bossMonsterId.
	/// </summary>
	public uint[] monsterIds;

	public bool isBossStage;

	// How many monsters existed at the time the stage begin
	public AmountRange monsterInitialAmountRange;

	// Total amount of the monsters got generated during gameplay
	public AmountRange monsterTotalAmountRange;

	public AmountRange monsterLevelRange;

	public int bossMonsterLevel;

	public int trapAmount;

	/// <summary>
	/// -1 means the stage names no artifact to drop.
	/// </summary>
	public int droppableArtifactId = -1;

	/// <summary>
	/// These per-category chances are independent fields and are not normalised to sum to one.
	/// </summary>
	public float artifactDropChance = 0.15f;

	public float equipmentDropChance = 0.35f;

	public float skillScrollDropChance = 0.15f;

	public float questItemDropChance = 0.35f;

	public DroppableItem[] droppableItems;

	public bool isTutorialMode = false;

	/// <summary>
	/// Side of the room where the player enters the stage.
	/// </summary>
	public Dungeon.Direction playerStartingEntrance;
}
