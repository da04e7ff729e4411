using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/// <summary>
/// Builds one editable row per skill stat and packs the edited values back into a comma-separated
/// string.
/// </summary>
public class SkillEditorPanel : MonoBehaviour {
	public Text skillNameRef;
	public Image skillIconRef;
	public GameObject statInputRef;
	public Toggle skillToggleRef;
	private SkillEditorPage skillEditorPageRef;
	private int skillIndex = 0;
	private List<InputField> statInputFieldList;
	private List<Toggle> statToggleList;
	private int statCount = 0;
	private bool isReadyToUpdate = false;
	private bool isActiveSkill = false;

	private void Awake() {
		isReadyToUpdate = false;
	}

	/// <summary>
	/// Passive-skill overload: empty AP cost and cooldown mean no extra rows are prepended.
	/// </summary>
	public void SetUp (SkillEditorPage skillEditorPageRef, int skillIndex, string skillName, string skillIcon, string parameterTitles, string parameterValues) {
		SetUp (skillEditorPageRef, skillIndex, skillName, skillIcon, string.Empty, string.Empty, parameterTitles, parameterValues);
	}

	public void SetUp (SkillEditorPage skillEditorPageRef, int skillIndex, string skillName, string skillIcon, string apCosts, string cooldowns, string parameterTitles, string parameterValues) {
		this.skillEditorPageRef = skillEditorPageRef;
		this.skillIndex = skillIndex;

		skillNameRef.text = skillName;
		skillIconRef.sprite = Resources.Load<Sprite> (skillIcon);

		// Titles and values pair up by position, so both lists must split into the same number of
		// entries.
		string[] parameterTitle = parameterTitles.Split (',');
		string[] parameterValue = parameterValues.Split (',');
		List<string> parameterTitleList = new List<string>();
		List<string> parameterValueList = new List<string>();

		// Both strings must be non-empty to add the two leading rows; with only one given, the
		// skill is treated as passive.
		if (apCosts != string.Empty && cooldowns != string.Empty) {
			isActiveSkill = true;

			// Each title carries its input kind after a '|': n number, b toggle, t turns, p
			// percent, m multiplier.
			parameterTitleList.Add ("AP Cost|n");
			parameterValueList.Add (apCosts);
			parameterTitleList.Add ("Cooldown|t");
			parameterValueList.Add (cooldowns);
		}
		else {
			isActiveSkill = false;
		}

		foreach (string title in parameterTitle) {
			parameterTitleList.Add (title);
		}
		foreach (string value in parameterValue) {
			parameterValueList.Add (value);
		}

		// Example: an active skill with titles "Damage|p,Range|n" gives statCount 4, with rows at
		// y 80, 20, -40 and -100.
		statCount = parameterTitleList.Count;
		statInputFieldList = new List<InputField>();
		statToggleList = new List<Toggle>();
		for(int i=0; i< parameterTitleList.Count; ++i){
			string[] statFormat = parameterTitleList[i].Split('|');
			GameObject statInput = (GameObject)Instantiate(statInputRef);
			Transform statInputTransform = statInput.transform;
			statInputTransform.SetParent (this.transform);
			// Rows step down 60 units from y=80, so many stats run past the panel's bottom edge.
			statInputTransform.localPosition = new Vector3(-95f, 80 - i * 60, 0);
			statInputTransform.localScale = Vector3.one;
			GameObject titleRef = statInputTransform.FindChild ("Title").gameObject;
			GameObject inputRef = statInputTransform.FindChild ("InputField").gameObject;
			GameObject toggleRef = statInputTransform.FindChild ("Toggle").gameObject;
			GameObject labelRef = statInputTransform.FindChild ("Label").gameObject;
			titleRef.GetComponent<Text>().text = statFormat[0];
			// An unknown kind, or a title with no '|', leaves the prefab's own child states
			// untouched.
			switch (statFormat.Length > 1 ? statFormat[1] : string.Empty) {
				case "n":
					inputRef.SetActive (true);
					toggleRef.SetActive (false);
					labelRef.SetActive (false);
					break;
				case "b":
					inputRef.SetActive (false);
					toggleRef.SetActive (true);
					labelRef.SetActive (false);
					break;
				case "t":
					inputRef.SetActive (true);
					toggleRef.SetActive (false);
					labelRef.SetActive (true);
					labelRef.GetComponent<Text>().text = "T";
					break;
				case "p":
					inputRef.SetActive (true);
					toggleRef.SetActive (false);
					labelRef.SetActive (true);
					labelRef.GetComponent<Text>().text = "%";
					break;
				case "m":
					inputRef.SetActive (true);
					toggleRef.SetActive (false);
					labelRef.SetActive (true);
					labelRef.GetComponent<Text>().text = "x";
					break;
			}

			// Exactly one of the two lists gets a real entry per row and the other gets null,
			// keeping both lists indexed like the rows.
			if (inputRef.activeSelf) {
				inputRef.GetComponent<InputField> ().onValueChange.AddListener (OnParameterValueChanged);
				InputField inputFieldRef = statInput.transform.FindChild ("InputField").GetComponent<InputField> ();
				inputFieldRef.text = parameterValueList [i].ToString ();
				statInputFieldList.Add (inputFieldRef);
				statToggleList.Add (null);
			}
			if (toggleRef.activeSelf) {
				toggleRef.GetComponent<Toggle> ().onValueChanged.AddListener (OnParameterValueChanged);
				Toggle toggleFieldRef = statInput.transform.FindChild ("Toggle").GetComponent<Toggle> ();
				toggleFieldRef.isOn = parameterValueList [i].ToString () == "1";
				statInputFieldList.Add (null);
				statToggleList.Add (toggleFieldRef);
			}
		}
		skillToggleRef.onValueChanged.AddListener (OnParameterValueChanged);
		// Set last, so value changes fired while fields are being filled in do not trigger an
		// update.
		isReadyToUpdate = true;
	}

	private void OnParameterValueChanged (string parameterValue) {
		UpdateParameterValues ();
	}

	private void OnParameterValueChanged (bool parameterValue) {
		UpdateParameterValues ();
	}

	private void UpdateParameterValues () {
		// Guards against callbacks arriving before SetUp has built the row lists.
		if (!isReadyToUpdate) return;
		string parameterValues = string.Empty;
		int startingIndex = 0;
		// The AP cost and cooldown rows are skipped, so the result lines up with the original
		// parameterValues order.
		if (isActiveSkill) {
			startingIndex = 2;
		}
		for (int i = startingIndex; i < statCount; ++i) {
			if (i > startingIndex) {
				parameterValues += ",";
			}
			if (statInputFieldList [i] != null) {
				parameterValues += statInputFieldList [i].text;
			}
			if (statToggleList [i] != null) {
				parameterValues += statToggleList [i].isOn ? "1" : "0";
			}
		}
	}

	public int GetSkillIndex () {
		return skillIndex;
	}
}
