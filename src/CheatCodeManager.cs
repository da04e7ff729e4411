/*
 * A developer console that, when enabled, turns typed commands into gold, skill points,
 * experience, artifacts, items, skill scrolls and learned skills, or resets quests and the market,
 * forces a win or loss, or restarts from the starting scene. Start builds lists of accepted IDs.
 * ConfirmCheatCode parses the input field text, applies each accepted command through
 * PlayerManager and other singletons, saves what changed, and reports the result through
 * ShowMessage. Commands that take values use the form "name:value", with comma-separated IDs; the
 * other commands must match the whole input. ShowMessage and HideMessage share one timed Invoke,
 * so a new message replaces the old one for a fresh five seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Galretix.Framework.Util;

public class CheatCodeManager : Singleton<CheatCodeManager> {
	
	/// <summary>
	/// When false, Start destroys this whole GameObject before any ID list is built.
	/// </summary>
	public bool isCheatCodeEnabled;
	public GameObject inputFieldBoxRef;
	public InputField inputFieldRef;
	public Text messageRef;
	
	/// <summary>
	/// Filled once in Start and read only by the IsValid methods, so Start must run before
	/// ConfirmCheatCode can accept any ID-based command.
	/// </summary>
	private List<int> artifactIdList;
	private List<int> artifactSetIdList;
	private List<int> itemIdList;
	private List<uint> skillIdList;
	
	void Start() {
		if ( !isCheatCodeEnabled ) {
			Destroy(gameObject);
			return;
		}
		artifactIdList = new List<int>();
		// Artifact IDs have the set number in the tens digit and the piece number, 1 to 5, in the
		// units digit, giving 20 IDs (11–15, 21–25, 31–35, 41–45). The artifactset command
		// rebuilds IDs from this same layout.
		for ( int artifactId = 11; artifactId <= 15; ++artifactId ) {
			artifactIdList.Add(artifactId);
		}
		for ( int artifactId = 21; artifactId <= 25; ++artifactId ) {
			artifactIdList.Add(artifactId);
		}
		for ( int artifactId = 31; artifactId <= 35; ++artifactId ) {
			artifactIdList.Add(artifactId);
		}
		for ( int artifactId = 41; artifactId <= 45; ++artifactId ) {
			artifactIdList.Add(artifactId);
		}
		artifactSetIdList = new List<int>() { 1, 2, 3, 4 };
		itemIdList = new List<int>();
		for ( int itemId = 1; itemId <= 18; ++itemId ) {
			itemIdList.Add(itemId);
		}
		skillIdList = new List<uint>();
		// Skill IDs 1 to 28, shared by the scroll and skill commands.
		for ( uint skillId = 1u; skillId <= 28u; ++skillId ) {
			skillIdList.Add(skillId);
		}
	}
	
	/// <summary>
	/// Closes the open menu page only when a MenuController exists, has a current page and is not
	/// loading; otherwise it does nothing.
	/// </summary>
	public void ForceClosingPage() {
		var menuCtrler = MenuController.FindObjectOfType<MenuController>();
		if ( menuCtrler != null && menuCtrler.GetCurrentPage() != null && !menuCtrler.GetIsLoading() ) {
			menuCtrler.ClosePage();
		}
	}
	
	public void ClickToShowInputField() {
		ForceClosingPage();
		// Toggles the box, so a second press hides it; the field is still cleared and focused in
		// both cases.
		inputFieldBoxRef.SetActive(!inputFieldBoxRef.activeSelf);
		inputFieldRef.text = string.Empty;
		inputFieldRef.ActivateInputField();
	}
	
	public void ConfirmCheatCode() {
		ForceClosingPage();
		var correctCheatCode = false;
		var input = inputFieldRef.text;
		// Only the first two parts are read, so "money:5:x" still adds 5. Input without a colon
		// skips the switch and can only match the whole-word commands further down.
		var inputStrs = input.Split(':');
		if ( inputStrs.Length > 1 ) {
			var cheatCode = inputStrs[0].ToLower();
			var value = inputStrs[1].ToLower();
			switch ( cheatCode ) {
				case "money":
					// A value that fails to parse leaves correctCheatCode false, which ends in
					// "Invalid cheat code." Negative numbers parse, so "money:-100" passes -100 to
					// AddGold.
					var addGoldAmount = 0;
					if ( int.TryParse(value, out addGoldAmount) ) {
						PlayerManager.Instance.AddGold(addGoldAmount);
						PlayerManager.Instance.SavePlayerInfo();
						ShowMessage("Cheat Code Activated: Add " + addGoldAmount + " gold.");
						correctCheatCode = true;
					}
					break;
				case "setmoney":
					var setGoldAmount = 0;
					if ( int.TryParse(value, out setGoldAmount) ) {
						PlayerManager.Instance.SetGold(setGoldAmount);
						PlayerManager.Instance.SavePlayerInfo();
						ShowMessage("Cheat Code Activated: Set to " + setGoldAmount + " gold.");
						correctCheatCode = true;
					}
					break;
				case "skillpoint":
					var addSkillPointAmount = 0;
					if ( int.TryParse(value, out addSkillPointAmount) ) {
						// Reads the current character's skill points and writes back the sum, so a
						// negative value lowers them.
						PlayerManager.Instance.GetCurrentCharacterStatus().SetSkillPoint(PlayerManager.Instance.GetCurrentCharacterStatus().GetSkillPoint() + addSkillPointAmount);
						PlayerManager.Instance.SaveCurrentCharacterInfo();
						ShowMessage("Cheat Code Activated: Add " + addSkillPointAmount + " skill point(s).");
						correctCheatCode = true;
					}
					break;
				case "experience":
					var addExpAmount = 0;
					if ( int.TryParse(value, out addExpAmount) ) {
						PlayerManager.Instance.GetCurrentCharacterStatus().AddExperience(addExpAmount, true);
						PlayerManager.Instance.SaveCurrentCharacterInfo();
						ShowMessage("Cheat Code Activated: Add " + addExpAmount + " experience.");
						correctCheatCode = true;
					}
					break;
				case "artifact":
					// Each comma entry is checked on its own, and bad entries are skipped without
					// notice. "artifact:11,99,12" adds 11 and 12 and reports "11, 12". The save
					// runs once, and only if at least one entry was accepted.
					var artifactIdStrs = value.Split(',');
					var artifactIdString = string.Empty;
					foreach ( var artifactIdStr in artifactIdStrs ) {
						var artifactId = 0;
						if ( int.TryParse(artifactIdStr, out artifactId) && IsValidArtifactId(artifactId) ) {
							PlayerManager.Instance.AddBrokenArtifactList(artifactId);
							if ( artifactIdString == string.Empty ) {
								artifactIdString += artifactId;
							}
							else {
								artifactIdString += ", " + artifactId;
							}
						}
					}
					if ( artifactIdString != string.Empty ) {
						PlayerManager.Instance.SaveForGainingBrokenArtifact();
						ShowMessage("Cheat Code Activated: Add the Artifact(s) with the ID " + artifactIdString + ".");
						correctCheatCode = true;
					}
					break;
				case "artifactset":
					var artifactSetIdStrs = value.Split(',');
					var artifactSetIdString = string.Empty;
					foreach ( var artifactSetIdStr in artifactSetIdStrs ) {
						var artifactSetId = 0;
						if ( int.TryParse(artifactSetIdStr, out artifactSetId) && IsValidArtifactSetId(artifactSetId) ) {
							// Expands a set number into its five artifact IDs, for example set 3
							// into 31 through 35.
							for ( var artifactId = artifactSetId * 10 + 1; artifactId <= artifactSetId * 10 + 5; ++artifactId ) {
								PlayerManager.Instance.AddBrokenArtifactList(artifactId);
							}
							if ( artifactSetIdString == string.Empty ) {
								artifactSetIdString += artifactSetId;
							}
							else {
								artifactSetIdString += ", " + artifactSetId;
							}
						}
					}
					if ( artifactSetIdString != string.Empty ) {
						PlayerManager.Instance.SaveForGainingBrokenArtifact();
						ShowMessage("Cheat Code Activated: Add the Artifact Set(s) with the ID " + artifactSetIdString + ".");
						correctCheatCode = true;
					}
					break;
				case "item":
					var itemIdStrs = value.Split(',');
					var itemIdString = string.Empty;
					foreach ( var itemIdStr in itemIdStrs ) {
						var itemIdRarityStrs = itemIdStr.Split('-');
						// An entry is either "id-rarity" or a bare "id". An entry with two or more
						// dashes falls to the bare branch, fails int.TryParse and is skipped.
						if ( itemIdRarityStrs.Length == 2 ) {
							var itemId = 0;
							var itemRarity = 0;
							if ( int.TryParse(itemIdRarityStrs[0], out itemId) && IsValidItemId(itemId) && int.TryParse(itemIdRarityStrs[1], out itemRarity) && IsValidItemRarity(itemId, itemRarity) ) {
								// Users type rarity from 1, but InitNewItem takes it
								// zero-based, so "7-2" creates item 7 with rarity 1.
								PlayerManager.Instance.AddItem(ItemManager.Instance.InitNewItem(PlayerManager.GetNextItemId(), itemId, itemRarity - 1));
								if ( itemIdString != string.Empty ) {
									itemIdString += ", ";
								}
								itemIdString += itemId + "(" + itemRarity + ")";
							}
						}
						else {
							var itemId = 0;
							if ( int.TryParse(itemIdStr, out itemId) && IsValidItemId(itemId) ) {
								// A bare ID gets zero-based rarity 0, which the message shows as
								// rarity 1.
								PlayerManager.Instance.AddItem(ItemManager.Instance.InitNewItem(PlayerManager.GetNextItemId(), itemId, 0));
								if ( itemIdString != string.Empty ) {
									itemIdString += ", ";
								}
								itemIdString += itemId + "(1)";
							}
						}
					}
					if ( itemIdString != string.Empty ) {
						PlayerManager.Instance.SaveForPurchasingItem();
						ShowMessage("Cheat Code Activated: Add the Item(s) with the ID(Rarity) " + itemIdString + ".");
						correctCheatCode = true;
					}
					break;
				case "scroll":
					var scrollIdStrs = value.Split(',');
					var scrollIdString = string.Empty;
					foreach ( var scrollIdStr in scrollIdStrs ) {
						var scrollId = 0u;
						// Each valid ID adds one SkillScroll built with a count of 1.
						if ( uint.TryParse(scrollIdStr, out scrollId) && IsValidSkillId(scrollId) ) {
							PlayerManager.Instance.AddSkillScroll(new SkillScroll(scrollId, 1, true));
							if ( scrollIdString != string.Empty ) {
								scrollIdString += ", ";
							}
							scrollIdString += scrollId;
						}
					}
					if ( scrollIdString != string.Empty ) {
						PlayerManager.Instance.SaveSkillScrollDatas();
						ShowMessage("Cheat Code Activated: Add the Skill Scroll(s) with the ID " + scrollIdString + ".");
						correctCheatCode = true;
					}
					break;
				case "skill":
					var skillIdStrs = value.Split(',');
					var skillIdString = string.Empty;
					foreach ( var skillIdStr in skillIdStrs ) {
						var skillId = 0u;
						if ( uint.TryParse(skillIdStr, out skillId) && IsValidSkillId(skillId) ) {
							PlayerManager.Instance.AddLearnedSkillData(skillId);
							if ( skillIdString != string.Empty ) {
								skillIdString += ", ";
							}
							skillIdString += skillId;
						}
					}
					if ( skillIdString != string.Empty ) {
						PlayerManager.Instance.SaveForLearningSkill();
						ShowMessage("Cheat Code Activated: Add the Skill(s) with the ID " + skillIdString + ".");
						correctCheatCode = true;
					}
					break;
			}
		}
		
		// These whole-input commands are checked after the switch. Because they contain no colon,
		// the switch never ran for them.
		if ( input.ToLower() == "resetquest" ) {
			// Moves the last quest refresh time to 1200 seconds before the current UTC time.
			TimerManager.Instance.SetLastQuestRefreshTime(DateTime.UtcNow.Subtract(new TimeSpan(0, 0, 1200)), true);
			ShowMessage("Cheat Code Activated: Reset all the untaken Quests.");
			correctCheatCode = true;
		}
		else if ( input.ToLower() == "resetmarket" ) {
			var marketData = PlayerManager.Instance.LoadMarketData();
			// A saved market's last refresh moves back by one full reset interval, so the market counts
			// as expired without changing the interval. With none saved it already counts as new stock.
			if ( marketData != null ) {
				marketData.lastRefreshTime = marketData.lastRefreshTime.Subtract(DataManager.MARKET_RESET_INTERVAL);
				PlayerManager.Instance.SaveMarketData(marketData);
			}
			ShowMessage("Cheat Code Activated: Reset all the Items in the Market.");
			correctCheatCode = true;
		}
		else if ( input.ToLower() == "win" ) {
			// Win and lose apply only when a GameManager instance exists; otherwise the input is
			// reported as invalid.
			if ( GameManager.Instance != null ) {
				GameManager.Instance.WaitToCallToMissionComplete();
				ShowMessage("Cheat Code Activated: Win the game.");
				correctCheatCode = true;
			}
		}
		else if ( input.ToLower() == "lose" ) {
			if ( GameManager.Instance != null ) {
				// Kills the current player character with Die(true) to lose.
				GameManager.Instance.GetCurrentPlayerCharacter().Die(true);
				ShowMessage("Cheat Code Activated: Lose the game.");
				correctCheatCode = true;
			}
		}
		else if ( input.ToLower() == "newgame" ) {
			TutorialManager.Instance.ResetConversation();
			AudioManagementSystem.Instance.StopAudio(AudioChannel.BGM);
			// No confirmation message is shown here; the scene load replaces the current scene.
			Application.LoadLevel("StartingScene");
			correctCheatCode = true;
		}
		
		// The box closes after every confirm, valid or not.
		inputFieldBoxRef.SetActive(false);
		if ( !correctCheatCode ) {
			ShowMessage("Invalid cheat code.");
		}
	}
	
	public void ShowMessage(string msg) {
		messageRef.gameObject.SetActive(true);
		messageRef.text = msg;
		// Cancelling first restarts the five-second timer, so an older pending HideMessage cannot
		// hide a newer message early.
		CancelInvoke("HideMessage");
		Invoke("HideMessage", 5f);
	}
	
	public void HideMessage() {
		messageRef.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Each validator is a membership test against the list that Start built.
	/// </summary>
	private bool IsValidArtifactId(int _id) {
		return artifactIdList.Contains(_id) == true;
	}
	
	private bool IsValidArtifactSetId(int _id) {
		return artifactSetIdList.Contains(_id) == true;
	}
	
	private bool IsValidItemId(int _id) {
		return itemIdList.Contains(_id) == true;
	}
	
	private bool IsValidSkillId(uint _id) {
		return skillIdList.Contains(_id) == true;
	}
	
	private bool IsValidItemRarity(int _id, int _rarity) {
		// Rarity uses the scale from 1 that users type, not the zero-based value, up to the
		// number of rarities the item holds.
		if ( _rarity >= 1 && _rarity <= ItemManager.Instance.GetItemInfo(_id).GetItemRarityList().Count ) {
			return true;
		}
		return false;
	}
	
}
