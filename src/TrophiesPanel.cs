/*
 * Shows one artifact group as a panel of trophy slots, together with the group's region name and
 * stat bonuses. TrophiesSetup binds each slot to the group's artifact at the same list position,
 * loads the slot's sprite and a _Hidden silhouette, and starts every slot hidden.
 * ShowRestoredTrophy reveals the slots of artifacts the player has restored and records their ids,
 * which the treasure room page sums. ShowGlowingTrophy adds a looping glow to a slot.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Galretix.Framework.Util;

public class TrophiesPanel : MonoBehaviour
{
	/// <summary>
	/// One slot: the artifact image, a silhouette shown while it is unrestored, and a glow image.
	/// </summary>
	[System.Serializable]
	public class trophy
	{
		private int id;
		public Image artifact;
		public Image shadow;
		public Image glow;

		public void InitTrophy(int id, string path)
		{
			this.id = id;

			artifact.sprite = Resources.Load<Sprite>(path);
			// The silhouette sprite loads from the same path with _Hidden appended.
			shadow.sprite = Resources.Load<Sprite>(path + "_Hidden");
			glow.gameObject.SetActive(false);
		}

		public void ShowTrophy( bool show )
		{
			if( show )
			{
				artifact.color = Color.white;
				shadow.gameObject.SetActive(false);
			}
			else
			{
				// Hidden through zero alpha, so the image object stays active and keeps its
				// layout.
				artifact.color = new Color(1,1,1,0);
				shadow.gameObject.SetActive(true);
			}
		}

		public void ShowTrophyGlow()
		{
			glow.gameObject.SetActive(true);
			// The glow pulses its canvas alpha to 0.5 and back each second, and spins a full turn
			// every 10 seconds; both loops never end.
			LeanTween.alphaCanvas(glow.GetComponent<CanvasGroup>(),.5f,1).setLoopPingPong();
			LeanTween.rotateAroundLocal( glow.gameObject, Vector3.back, 360, 10).setLoopClamp();
		}

		public int GetArtifactId()
		{
			return id;
		}
	}

	public List<trophy> displayArtifactRef;
	public Text[] artifactStats;
	public Text[] artifactStatsValues;
	public Text artifactRegion;

	ArtifactGroup groupInfo;

	/// <summary>
	/// Ids of this group's restored artifacts, each kept once.
	/// </summary>
	List<int> restoredArtifactList = new List<int>();
	public void TrophiesSetup( ArtifactGroup _groupInfo )
	{
		groupInfo = _groupInfo;
		artifactRegion.text =  _groupInfo.GetGroupRegion();

		// Slot i is tied to the group's artifact i, so displayArtifactRef needs at least as many
		// entries as the group has artifacts.
		for( int i = 0; i < _groupInfo.GetArtifactList().Count; i++ )
		{
			displayArtifactRef[i].InitTrophy(_groupInfo.GetArtifactList()[i].artifactId, _groupInfo.GetArtifactList()[i].artifactPathName);
			displayArtifactRef[i].ShowTrophy( false );
		}

		TrophiesStats( ArtifactManager.Instance.GetGroupStatus( _groupInfo.GetGroupId() ) );
	}

	public void ShowRestoredTrophy()
	{
		List<ArtifactGroup.Artifact> repairedArtifact = PlayerManager.Instance.BrokenArtifactList;

		if(repairedArtifact.Count <= 0 )
			return;

		for( int i = 0; i < repairedArtifact.Count; i ++ )
		{
			ArtifactGroup.Artifact artifact = repairedArtifact[i];
			int artifactId = artifact.GetInfo().GetItemId();
			// The artifact's position within its own group selects the slot; only artifacts of
			// this panel's group are revealed.
			int index = ArtifactManager.Instance.GetArtifactIndexInGroup( artifactId );

			if(groupInfo.GetGroupId() == artifact.GetGroupId())
			{
				if( artifact.GetIsArtifactRestored() == true)
				{
					displayArtifactRef[index].ShowTrophy(true);
					if(!restoredArtifactList.Contains(artifactId))
						restoredArtifactList.Add(artifactId);
				}
			}
		}

	}

	public void ShowGlowingTrophy( int id )
	{
		for( int i = 0; i < displayArtifactRef.Count; i++ )
		{
			if( displayArtifactRef[i].GetArtifactId() == id )
			{
				displayArtifactRef[i].ShowTrophyGlow();
			}
		}
	}

	public bool CheckGotGroupData( ArtifactGroup _groupInfo )
	{
		// Compares by reference, so only the same ArtifactGroup instance matches.
		return groupInfo == _groupInfo ? true : false;
	}

	void TrophiesStats( CharacterStats stats )
	{
		// Each non-zero stat fills the next free label pair in a fixed order, so the arrays need
		// room for up to ten entries and unused pairs keep their old text.
		int statsIndex = 0;
		string _value = string.Empty;

		if( stats.GetActionPoint() != 0 )
		{
			// Negative values turn red and keep their own minus sign; positive values turn green
			// with a plus, so 3 becomes "<color=#5ff25f> + 3</color> ".
			_value = stats.GetActionPoint() < 0 ? "<color=red>" : "<color=#5ff25f> + ";
			artifactStats[statsIndex].text = "AP";
			artifactStatsValues[statsIndex].text =  _value + stats.GetActionPoint().ToString() + "</color> ";
			statsIndex++;
		}

		if( stats.GetAttackCost() != 0 )
		{
			_value = stats.GetAttackCost() < 0 ? "<color=red>" : "<color=#5ff25f> + ";
			artifactStats[statsIndex].text = "AC";
			artifactStatsValues[statsIndex].text =  _value + stats.GetAttackCost().ToString() + "</color> ";
			statsIndex++;
		}

		if( stats.GetAttackDamage() != 0 )
		{
			_value = stats.GetAttackDamage() < 0 ? "<color=red>" : "<color=#5ff25f> + ";
			artifactStats[statsIndex].text = "Damage";
			artifactStatsValues[statsIndex].text =  _value + stats.GetAttackDamage().ToString() + "</color> ";
			statsIndex++;
		}

		if( stats.GetAttackRange() != 0 )
		{
			_value = stats.GetAttackRange() < 0 ? "<color=red>" : "<color=#5ff25f> + ";
			artifactStats[statsIndex].text = "Range";
			artifactStatsValues[statsIndex].text =  _value + stats.GetAttackRange().ToString() + "</color> ";
			statsIndex++;
		}

		if( stats.GetBlock() != 0 )
		{
			_value = stats.GetBlock() < 0 ? "<color=red>" : "<color=#5ff25f> + ";
			artifactStats[statsIndex].text = "Block";
			artifactStatsValues[statsIndex].text =  _value + stats.GetBlock().ToString() + "</color> ";
			statsIndex++;
		}

		if( stats.GetCritical() != 0 )
		{
			_value = stats.GetCritical() < 0 ? "<color=red>" : "<color=#5ff25f> + ";
			artifactStats[statsIndex].text = "Critical";
			artifactStatsValues[statsIndex].text =  _value + stats.GetCritical().ToString() + "</color> ";
			statsIndex++;
		}

		if( stats.GetDefense() != 0 )
		{
			_value = stats.GetDefense() < 0 ? "<color=red>" : "<color=#5ff25f> + ";
			artifactStats[statsIndex].text = "Defense";
			artifactStatsValues[statsIndex].text =  _value + stats.GetDefense().ToString() + "</color> ";
			statsIndex++;
		}

		if( stats.GetDodge() != 0 )
		{
			_value = stats.GetDodge() < 0 ? "<color=red>" : "<color=#5ff25f> + ";
			artifactStats[statsIndex].text = "Dodge";
			artifactStatsValues[statsIndex].text =  _value + stats.GetDodge().ToString() + "</color> ";
			statsIndex++;
		}

		if( stats.GetHit() != 0 )
		{
			_value = stats.GetHit() < 0 ? "<color=red>" : "<color=#5ff25f> + ";
			artifactStats[statsIndex].text = "Hit";
			artifactStatsValues[statsIndex].text =  _value + stats.GetHit().ToString() + "</color> ";
			statsIndex++;
		}

		if( stats.GetHitpoint() != 0 )
		{
			_value = stats.GetHitpoint() < 0 ? "<color=red>" : "<color=#5ff25f> + ";
			artifactStats[statsIndex].text = "HP";
			artifactStatsValues[statsIndex].text =  _value + stats.GetHitpoint().ToString() + "</color> ";
			statsIndex++;
		}

	}

	public List<int> GetRestoredArtifactList()
	{
		return restoredArtifactList;
	}

	public GameObject GetArtifactObject( int id )
	{

		// Searches the group's artifact list and returns the image in the slot at the same
		// position; null means the id isn't in this group.
		for( int i = 0; i < groupInfo.GetArtifactList().Count; i++ )
		{
			if( groupInfo.GetArtifactList()[i].artifactId == id )
			{
				return displayArtifactRef[i].artifact.gameObject;
			}
		}
		return null;
	}

	public trophy GetTrophyData(int id)
	{
		// Matches against the id stored in each slot, and returns null when no slot has it.
		for( int i = 0; i < displayArtifactRef.Count; i++ )
		{
			if( displayArtifactRef[i].GetArtifactId() == id )
			{
				return displayArtifactRef[i];
			}
		}
		return null;
	}
}
