/*
 * Holds one artifact group at runtime and the nested Artifact item that tracks one artifact's
 * restore progress. The group constructor keeps the raw status list and also folds it into a
 * CharacterStats through InitGroupStatus, so GetGroupStatus and GetGroupStatusList expose the same
 * bonuses in two forms. ModifyStats then adds those folded stats onto a caller's stats. Artifact
 * builds a bare ItemInfo with an empty rarity list, so its buy, sell and repair values stay zero.
 */
using System.Collections.Generic;

public class ArtifactGroup {
	public class Artifact : Item {
		private int groupId;
		private int currentRestoreTime;
		private int currentRestoreParts;
		private int chance;
		private bool restored;
		

		/// <summary>
		/// Restore parts default to 1, so a newly created artifact counts as one part held;
		/// pathName becomes the ItemInfo icon path while prefab path and description are empty.
		/// </summary>
		public Artifact(int id, int groupId, string name, string pathName, int currentRestoreTime = 0, int currentRestoreParts = 1, bool restored = false) {
			this.groupId = groupId;
			this.currentRestoreTime = currentRestoreTime;
			this.currentRestoreParts = currentRestoreParts;
			this.restored = restored;
			info = new ItemInfo(id, name, pathName, string.Empty, string.Empty, ItemData.BodyPart.NONE, ItemData.ItemType.None, 0, 0, new List<ItemData.ItemRarity>());
		}

		public int GetGroupId() {
			return groupId;
		}

		public int GetCurrentRestoreTime() {
			return currentRestoreTime;
		}

		public int GetCurrentRestoreParts() {
			return currentRestoreParts;
		}

		public bool GetIsArtifactRestored() {
			return restored;
		}

		public void SetCurrentRestoreParts(int part)
		{
			currentRestoreParts = part;
		}

		public void SetArtifactRestored(bool restore)
		{
			restored = restore;
		}

		/// <summary>
		/// Adds exactly one part per call; SetCurrentRestoreParts is the way to set an arbitrary
		/// count.
		/// </summary>
		public void AddAmount() {
			currentRestoreParts++;
		}
	}

	private int groupId;
	private string groupName;
	private string groupRegion;
	private CharacterStats groupStatus;
	private List<ArtifactData.Status> groupStatusList;
	private List<ArtifactData.ArtifactInfo> artifactList;


	/// <summary>
	/// The same list instance is stored and converted, so later edits to the list change
	/// GetGroupStatusList but not the already-built CharacterStats.
	/// </summary>
	public ArtifactGroup(int groupId, string groupName, string groupRegion, List<ArtifactData.Status> groupStatus, List<ArtifactData.ArtifactInfo> artifactList) {
		this.groupId = groupId;
		this.groupName = groupName;
		this.groupRegion = groupRegion;
		groupStatusList = groupStatus;
		this.groupStatus = InitGroupStatus(groupStatus);
		this.artifactList = artifactList;
	}


	public int GetGroupId() {
		return groupId;
	}

	public string GetGroupName() {
		return groupName;
	}


	public string GetGroupRegion()
	{
		return groupRegion;
	}


	public CharacterStats GetGroupStatus() {
		return groupStatus;
	}

	public List<ArtifactData.Status> GetGroupStatusList()
	{
		return groupStatusList;
	}

	public List<ArtifactData.ArtifactInfo> GetArtifactList() {
		return artifactList;
	}


	/// <summary>
	/// Walks the list in order and passes each value to one setter chosen by its status kind; an
	/// empty list returns a fresh CharacterStats, a null list throws NullReferenceException, and a
	/// repeated kind reaches its setter again with the later value.
	/// </summary>
	public CharacterStats InitGroupStatus(List<ArtifactData.Status> statusList) {
		CharacterStats stats = new CharacterStats();

		for (int i = 0; i < statusList.Count; i++) {
			ArtifactData.Status indexStatus = statusList[i];
			switch (indexStatus.artifactStatus) {
				case ArtifactData.ArtifactStatus.actionPoint: {
						stats.SetActionPoint(indexStatus.value);
						break;
					}
				case ArtifactData.ArtifactStatus.attackCost: {
						stats.SetAttackCost(indexStatus.value);
						break;
					}
				case ArtifactData.ArtifactStatus.attackDamage: {
						stats.SetAttackDamage(indexStatus.value);
						break;
					}
				case ArtifactData.ArtifactStatus.attackRange: {
						stats.SetAttackRange(indexStatus.value);
						break;
					}
				case ArtifactData.ArtifactStatus.block: {
						stats.SetBlock(indexStatus.value);
						break;
					}
				case ArtifactData.ArtifactStatus.critical: {
						stats.SetCritical(indexStatus.value);
						break;
					}
				case ArtifactData.ArtifactStatus.defense: {
						stats.SetDefense(indexStatus.value);
						break;
					}
				case ArtifactData.ArtifactStatus.dodge: {
						stats.SetDodge(indexStatus.value);
						break;
					}
				case ArtifactData.ArtifactStatus.hit: {
						stats.SetHit(indexStatus.value);
						break;
					}
				case ArtifactData.ArtifactStatus.hitpoint: {
						stats.SetHitpoint(indexStatus.value);
						break;
					}
			}
		}

		return stats;
	}


	/// <summary>
	/// Uses the CharacterStats + operator and writes the result back through ref, so the caller's
	/// variable ends up holding item stats plus group stats.
	/// </summary>
	public void ModifyStats(ref CharacterStats itemStats) {
		itemStats += groupStatus;
	}
}
