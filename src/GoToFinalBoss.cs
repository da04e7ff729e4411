/*
 * Offers entry to one fixed stage, zone 3, page 1, stage 0, and on Yes builds its dungeon and
 * starts the game along the same path as DungeonZone.OnLevelSelected. SetUp must run before the
 * click, since it stores the menu controller and loads the stage info. The mode stays Normal
 * unless the stage is flagged as a boss stage, and enemies are set up only in the boss branch.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using Galretix.Framework.Util;

public class GoToFinalBoss : MonoBehaviour
{
	private MenuController menuControllerRef;
	private GameDataManager.StageInfo selectedStageInfo;
	
	public void SetUp(MenuController menuControllerRef) {
		
		this.menuControllerRef = menuControllerRef;
		
		// Fixed ids, so this ignores the zone and page selected in DataManager.
		selectedStageInfo = GameDataManager.Instance.GetSelectedStageInfo(3, 1, 0);//Zone3, DungeonPage1, _finalBossIndex==0
	}
	
	public void ClickToEnterFinalBoss() {
		
		AudioManagementSystem.Instance.Play_UI_Select();
		
		// Stored before the box opens, so the selection holds even if the player answers No.
		DataManager.Instance.SetSelectedStageIndex(selectedStageInfo.GetStageIndex());
		PlayerManager.Instance.SetSelectedLevel(selectedStageInfo.GetStageIndex());
		
		PlayerManager.Instance.SetBossLevel(selectedStageInfo.GetIsBossStage());
		
		Dungeon.Mode mode = Dungeon.Mode.Normal;
		string modeStr = string.Empty;
		if(selectedStageInfo.GetIsBossStage()) {
			mode = Dungeon.Mode.Boss;
			modeStr = "The objective of this stage is to <color=yellow>kill the Boss</color>.";
		}
		
		MessageBox.ShowMessageYesNo(menuControllerRef.canvasRef, "Prefabs/Ui/Repeated/MessageBoxYesNo",
			"Stage", 
			"Are you sure you want to enter <color=yellow>" + selectedStageInfo.GetStageName() + "</color>? " + modeStr, 
			
			(e) => {
				// Yes handler; the trailing null means No only closes the box.
				MessageBox.Close();
				if (PlayerManager.Instance.GetCurrentCharacterStatus().GetCurrentStamina() < 0){
					return;
				}
				PlayerManager.Instance.GetCurrentCharacterStatus().MinusStamina(0);
				PlayerManager.Instance.SaveForEnteringDungeon();				
				DataManager.Instance.ResetGoal();
				Dungeon dungeon = new Dungeon(0,0,0,0,mode);

				int totalEnemyAmount = 0;
				int monsterInitialAmount = UnityEngine.Random.Range(selectedStageInfo.GetMonsterInitialAmountMinimum(), selectedStageInfo.GetMonsterInitialAmountMaximum() + 1);
				int monsterTotalAmount = UnityEngine.Random.Range(selectedStageInfo.GetMonsterTotalAmountMinimum(), selectedStageInfo.GetMonsterTotalAmountMaximum() + 1);
				int trapAmount = selectedStageInfo.GetTrapAmount();
				Vector2 monsterDebutPosition = new Vector2();
				
				// Adjust value to make sure game logic is corrected
				if(monsterInitialAmount <= 0) {
					monsterInitialAmount = 1;
				} else if(monsterInitialAmount > monsterTotalAmount) {
					monsterInitialAmount = monsterTotalAmount;
				}
				
				// Init gets zone 3 directly; a stage not flagged as boss gets no boss, traps or
				// enemies set on the Dungeon here.
				if(selectedStageInfo.GetIsBossStage()) {
					totalEnemyAmount = 1;
					dungeon.SetBosses(1);
					DataManager.Instance.SetTotalBosses(totalEnemyAmount);
					dungeon.Init(1, 3);
					dungeon.GenerateBossesPos();
				}
				
				// Loadout and dungeon are written to DataManager before StartGame so they are in
				// place when the game starts.
				DataManager.Instance.SetItemOwnedList(PlayerManager.Instance.GetItemList());
				DataManager.Instance.SetEquippedItemList(PlayerManager.Instance.GetPlayerEquipmentIdList());
				DataManager.Instance.SetSkillList(PlayerManager.Instance.GetEquippedSkillIdList());
				DataManager.Instance.SetCharacterLevel(PlayerManager.Instance.GetCurrentCharacterStatus().GetCharacterLevel());
				DataManager.Instance.SetDungeonData(dungeon, dungeon.GetDifficultyMode(), selectedStageInfo);
				DataManager.Instance.SetSpawnEnemies(true);
				
				menuControllerRef.StartGame();
			},
			
			null
		);
	}
}
