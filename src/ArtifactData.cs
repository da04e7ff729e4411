/*
 * Serialized asset describing one artifact group: its identity and display strings, a list of
 * status bonuses granted by the group, and the per-artifact entries with restore and price
 * settings. ArtifactGroup turns these lists into runtime stats.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArtifactData : ScriptableObject {
	[System.Serializable]
	public class Status {
		public ArtifactStatus artifactStatus;
		public int value;
	}

	[System.Serializable]
	public class ArtifactInfo {
		public int groupId;
		public int artifactId;
		public string artifactName;
		public string artifactPathName;
		public int artifactRestoreTime;
		public int artifactRestoreParts;
		public int artifactRestorePrice;
		public int artifactPrice;
		public int chance;
	}

	/// <summary>
	/// Unlike ItemData.ItemStatus, this set includes attackCost; ArtifactGroup.InitGroupStatus
	/// routes each value to the matching CharacterStats setter.
	/// </summary>
	public enum ArtifactStatus {
		hitpoint,
		actionPoint,
		attackDamage,
		attackRange,
		attackCost,
		defense,
		hit,
		dodge,
		critical,
		block
	}

	public int groupId;
	public string groupName;
	public string groupPath;
	public string groupArea;
	public List<Status> artifactGroupStatus;
	public List<ArtifactInfo> artifactList;
}
