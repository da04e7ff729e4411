using UnityEngine;
using System.Collections.Generic;
using Galretix.Framework.Util;

/// <summary>
/// Plays the chosen story scene and lets any key skip it or end it.
/// </summary>
public class SkipScene : MonoBehaviour {
    public List<string> sceneList = new List<string>();
    public Animator animator;
    public TextBlinking blinkingText;
    public SelectionBlinking blinkingSprite;

    // Use this for initialization
    void Start() {
        blinkingSprite.Run();
        PlayScene();
        if (DataManager.Instance.GetIsStartSceneMode()) {
            blinkingText.Run();
        }
        else {
            blinkingText.Stop();
        }
    }

    public void PlayScene() {
        int sceneId = DataManager.Instance.GetStorySceneId();
        // The story scene id indexes sceneList and must be within its range.
        animator.SetBool(sceneList[sceneId], true);
    }

    // Update is called once per frame
    void Update() {
        if (DataManager.Instance.GetIsCutSceneMode()) {
            // auto skip scene after Logo
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("LogoScene") || (!AnimatorIsPlaying())) {
                if (!animator.GetCurrentAnimatorStateInfo(0).IsName("Credits")) {
                    OnStoryComplete();
                }
            }
        }
        if (Input.anyKeyDown) {
            CheckSceneTrigger();
        }
    }

    public void CheckSceneTrigger() {
        if (DataManager.Instance.GetIsCutSceneMode()) {
            OnStoryComplete();
        }
        else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Start Scene")) {
            animator.SetTrigger("SkipScene");
        }
        else {
            OnStoryComplete();
        }
    }

    public bool AnimatorIsPlaying() {
        // normalizedTime counts loops, so the clip counts as playing while it is below 1.
        return 1f > animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
    }

    void OnStoryComplete() {
        DataManager.Instance.SetIsStartSceneMode(false);
        // Character id 0 means none is chosen yet, so chat 9 is queued before character selection.
        if (PlayerManager.Instance.GetCurrentSelectedCharacterId() == 0) {
            DataManager.Instance.SetOnChat(9);
            Application.LoadLevel("LoadingToCharacterSelection");
        }
        else {
            Application.LoadLevel("RestoringProgress");
        }
    }
}
