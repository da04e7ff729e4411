/*
 * Switches between the skill page and the scroll page so that only one is active, and leaves for
 * the main menu scene.
 */
using UnityEngine;
using UnityEngine.UI;
using Galretix.Framework.Util;

public class SkillCustomization : MonoBehaviour {

    public GameObject skillPageRef;
    public GameObject scrollPageRef;

    private MenuController menuControllerRef;

    private void Start() {
        GoToSkillPage();
        // The equipped skills are initialised only after the skill page has been made active.
        skillPageRef.GetComponent<SkillPage>().InitEquippedSkill();
    }

    public void SetUp(MenuController menuControllerRef) {
        this.menuControllerRef = menuControllerRef;
    }

    public void GoToSkillPage() {
        AudioManagementSystem.Instance.Play_UI_Select ();
        scrollPageRef.SetActive(false);
        skillPageRef.SetActive(true);

    }

    public void GoToScrollPage() {
        AudioManagementSystem.Instance.Play_UI_Select();
        skillPageRef.SetActive(false);
        scrollPageRef.SetActive(true);
    }

    public void GoToTown() {
        // Loads the MainMenu scene, which replaces this one.
        Application.LoadLevel("MainMenu");
    }
}
