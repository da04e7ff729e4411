/*
 * Drives a player profile panel in Unity UI: it shows the selected hero's portrait and name, gold,
 * level, stamina and experience, and keeps them current through callbacks. Initialize paints every
 * value once from PlayerManager's current data, then AddListeners subscribes the update handlers
 * to PlayerManager's gold event and to the current character status's level, stamina and
 * experience events. Each handler reads the status it is given and writes text and bar fills,
 * skipping UI references that are left unassigned. RemoveListeners looks up the character status
 * again, so it reaches the same object only while the same character is still selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfileMenu : MonoBehaviour {

	public GameObject playerImageMale;
	public GameObject playerImageFemale;
	public Text playerName;
	public Text playerLevel;
	public Image playerStaminaFill;
	public Image playerExpFill;
	public Text playerStaminaRef;
	public GameObject staminaRestorationTimerRef;
	public Text staminaRestorationTimerTextRef;
	public Text playerExpRef;
	public Text playerGoldRef;

	private int currentStamina;
	private int maxStamina;
	private int currentExp;
	private int maxExp;
	private Character.CharacterStatus playerStatus;

	void ShowHero () {
		// Only ids 1 and 2 are handled; any other id leaves both portraits and the name as they
		// were.
		if (Galretix.Framework.Util.Singleton<PlayerManager>.Instance.GetCurrentSelectedCharacterId () == 1) {
			playerImageMale.SetActive (true);
			playerImageFemale.SetActive (false);
			playerName.text = "Crimson";
		} else if (Galretix.Framework.Util.Singleton<PlayerManager>.Instance.GetCurrentSelectedCharacterId () == 2) {
			playerImageMale.SetActive (false);
			playerImageFemale.SetActive (true);
			playerName.text = "Scarlet";
		}
	}

	/// <summary>
	/// Paints every field, the hero's portrait and name included, once from current values before
	/// subscribing, so the screen is filled before any change event arrives.
	/// </summary>
	public void Initialize () {
		ShowHero ();
		OnPlayerGoldUpdated (Galretix.Framework.Util.Singleton<PlayerManager>.Instance.GetGold ());

		Character.CharacterStatus playerStatus = Galretix.Framework.Util.Singleton<PlayerManager>.Instance.GetCurrentCharacterStatus ();
		OnCharacterLevelUpdated (playerStatus);
		OnCharacterStaminaUpdated (playerStatus);
		OnCharacterExperienceUpdated (playerStatus);

		AddListeners ();
	}

	public void AddListeners () {
		Galretix.Framework.Util.Singleton<PlayerManager>.Instance.AddOnGoldUpdatedCallback(OnPlayerGoldUpdated);

		// The status is fetched anew rather than stored, so the handlers attach to whichever
		// character is selected at the moment of the call.
		Character.CharacterStatus playerStatus = Galretix.Framework.Util.Singleton<PlayerManager>.Instance.GetCurrentCharacterStatus();
		playerStatus.AddOnLevelUpdatedCallback (OnCharacterLevelUpdated);
		playerStatus.AddOnStaminaUpdatedCallback (OnCharacterStaminaUpdated);
		playerStatus.AddOnExperienceUpdatedCallback (OnCharacterExperienceUpdated);
	}

	public void RemoveListeners () {
		Galretix.Framework.Util.Singleton<PlayerManager>.Instance.RemoveOnGoldUpdatedCallback (OnPlayerGoldUpdated);

		Character.CharacterStatus playerStatus = Galretix.Framework.Util.Singleton<PlayerManager>.Instance.GetCurrentCharacterStatus();
		playerStatus.RemoveOnLevelUpdatedCallback (OnCharacterLevelUpdated);
		playerStatus.RemoveOnStaminaUpdatedCallback (OnCharacterStaminaUpdated);
		playerStatus.RemoveOnExperienceUpdatedCallback (OnCharacterExperienceUpdated);
	}

	private void UpdateBarFillCalculation (Image fill, float current, float total) {
		// The fill is the ratio of current to total, e.g. 30 of 120 gives 0.25; the int values
		// arrive as float parameters, so this is not integer division.
		fill.fillAmount = (float)current / (float)total;
	}

	private void OnPlayerGoldUpdated (int gold) {
		if(playerGoldRef == null) {
			return;
		}

		// The "#,#" custom format turns 0 into an empty string, so zero is written explicitly;
		// other values get group separators, e.g. 1234567 becomes 1,234,567 where the separator is
		// a comma.
		if(gold == 0) {
			playerGoldRef.text = "0";
		}
		else {
			playerGoldRef.text = gold.ToString ("#,#");
		}
	}

	private void OnCharacterLevelUpdated (Character.CharacterStatus selectedCharacterStatus) {
		if(playerLevel == null) {
			return;
		}

		playerLevel.text = selectedCharacterStatus.GetCharacterLevel ().ToString ();
	}

	private void OnCharacterStaminaUpdated (Character.CharacterStatus selectedCharacterStatus) {
		int staminaCurrentValue = selectedCharacterStatus.GetCurrentStamina();
		int staminaMaxValue = selectedCharacterStatus.GetMaxStamina ();

		if(playerStaminaRef != null) {
			playerStaminaRef.text = staminaCurrentValue.ToString() + " / " + staminaMaxValue.ToString();
		}
		if(playerStaminaFill != null) {
			UpdateBarFillCalculation (playerStaminaFill, staminaCurrentValue, staminaMaxValue);
		}
	}

	private void OnCharacterExperienceUpdated (Character.CharacterStatus selectedCharacterStatus) {
		if(playerExpRef == null) {
			return;
		}

		int expCurrentValue = selectedCharacterStatus.GetCurrentExperience ();
		// The bar spans from the previous level's max experience (0 at level 1) to this level's
		// max, while the text shows the raw totals.
		int expPreviousMaxValue = 0;
		if(selectedCharacterStatus.GetCharacterLevel () > 1) {
			expPreviousMaxValue = selectedCharacterStatus.CalculateMaxExperience (selectedCharacterStatus.GetCharacterLevel () - 1);
		}
		int expMaxValue = selectedCharacterStatus.GetMaxExperience ();

		playerExpRef.text = expCurrentValue.ToString() + " / " + expMaxValue.ToString();
		// playerExpFill is null-checked separately, so a screen may show the text alone.
		if(playerExpFill != null) {
			// Example: previous max 100, max 250 and current 175 give the text "175 / 250" and a
			// fill of 75 / 150 = 0.5.
			UpdateBarFillCalculation (playerExpFill, expCurrentValue - expPreviousMaxValue, expMaxValue - expPreviousMaxValue);
		}
	}
}
