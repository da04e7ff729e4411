/*
 * Runs the settings screen, which is wired to a MenuController through SetUp. SetUp syncs the
 * toggles, the sign-in button and the platform's sign-in container, and greys out the ads-removal
 * button when it can't be used. The audio and visual-effect handlers save each choice through
 * PlayerManager and apply it at once. Sign-in, purchase and restore are asynchronous, and their
 * callbacks refresh the button states afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using Galretix.Framework.Util;

public class SettingPage : MonoBehaviour {

    private MenuController menuControllerRef;
    public ToggleGroup BGMToggleGroup;
    public ToggleGroup SFXToggleGroup;
    public ToggleGroup VFXToggleGroup;
    public Image googleButtonImageRef;
    public GameObject androidSignInContainerRef;
    public Text androidSignInTextRef;
    public GameObject iosSignInContainerRef;
    public Text iosSignInTextRef;
    public Button signInButtonRef; 

    [SerializeField] private Button adsRemovalButtonRef;

    /// <summary>
    /// About 0.39 on each colour channel, fully opaque.
    /// </summary>
    private readonly Color GRAY_COLOR = new Color(100f/255f, 100f/255f, 100f/255f);

    public void SetUp(MenuController menuControllerRef) {
        this.menuControllerRef = menuControllerRef;

        InitToggle();
        UpdateGoogleButton();

        // iOS shows its own sign-in container; every other platform shows the Google one.
        if (Application.platform == RuntimePlatform.IPhonePlayer) { //iOS
            androidSignInContainerRef.SetActive(false);
            iosSignInContainerRef.SetActive(true);
        } else { //Android, WindowsPlayer, etc
            androidSignInContainerRef.SetActive(true);
            iosSignInContainerRef.SetActive(false);
        }

        if(adsRemovalButtonRef != null) {
            // Greyed out when the removal is already owned or the store reports that payments
            // can't be made.
            if(Singleton<PlayerManager>.Instance.IsAdsRemovalActivated() || !menuControllerRef.iapStoreHandlerRef.IsAbleToMakePayment()) {
                adsRemovalButtonRef.interactable = false;

                // The Icon and Text children are greyed by hand as well as making the button
                // non-interactable.
                var iconTrans = adsRemovalButtonRef.transform.FindChild("Icon");
                if (iconTrans != null) {
                    var icon = iconTrans.GetComponent<Image>();
                    icon.color = GRAY_COLOR;
                }

                var textTrans = adsRemovalButtonRef.transform.FindChild("Text");
                var text = textTrans.GetComponent<Text>();
                if (text != null) {
                    text.color = GRAY_COLOR;
                }
            }
        }
    }

    public void UpdateGoogleButton() {
        // The button art and labels follow the current authentication state; the sprite paths are
        // Resources paths.
        if(!GoogleAchievementManager.IsUserAuthenticated()) {
            googleButtonImageRef.sprite = Resources.Load<Sprite>("UI/PM_UI_Setting_SignIn_Btn");
            androidSignInTextRef.text = "Google\nSign-in";
            iosSignInTextRef.text = "Sign-in";
        } else {
            googleButtonImageRef.sprite = Resources.Load<Sprite>("UI/PM_UI_Setting_SignOut_Btn");
            androidSignInTextRef.text = "Google\nSign-out";
            iosSignInTextRef.text = "Sign-out";
        }
    }

    /// <summary>
    /// The argument means muted, so the volume is switched with its negation: true saves muted and
    /// turns BGM off.
    /// </summary>
    public void OnBGM(bool mute) {
        Singleton<PlayerManager>.Instance.SaveBGMSetting(mute);
        AudioManagementSystem.Instance.ToggleBGMVolume (!mute);
	}
	
	public void OnSFX(bool mute) {
        Singleton<PlayerManager>.Instance.SaveSFXSetting(mute);
        AudioManagementSystem.Instance.ToggleSFXVolume (!mute);
	}
	
	public void OnVFX(bool isOn) {
        Singleton<PlayerManager>.Instance.SaveVFXSetting(isOn);

		// When no GameManager instance exists only the saved setting changes; otherwise the god
		// light, mist and directional light follow it at once.
		if (GameManager.Instance != null) {
            GameManager.Instance.ShowGodLight(isOn);
            GameManager.Instance.ShowMistEffect(isOn);
            GameManager.Instance.ShowDirectionalLight(isOn);
        }
    }
	
	public void ClosePage() {
		menuControllerRef.ClosePage();
	}

	public void InitToggle() {
        GetActiveToggle (BGMToggleGroup, AudioManagementSystem.Instance.GetBGMVolumeBool());
        GetActiveToggle (SFXToggleGroup, AudioManagementSystem.Instance.GetSFXVolumeBool());
		
		// The VFX toggles are optional on this page.
		if(VFXToggleGroup != null) {

            bool onVFX = Singleton<PlayerManager>.Instance.GetVFXSetting();

			foreach (Transform child in VFXToggleGroup.transform) { 
				Toggle toggle = child.GetComponent<Toggle>();                
				
				if (toggle.isOn == onVFX) {
                    toggle.isOn = true;
					break;
				} else {
                    toggle.isOn = false;
					break;
				}
			}
		}
	}

	private void GetActiveToggle(ToggleGroup group, bool mute) {
        foreach (Transform child in group.transform) {
			Toggle toggle = child.GetComponent<Toggle>();                
			
            if (toggle.isOn != mute) {
                toggle.isOn = true;
                break;
            } else {
                toggle.isOn = false;
                break;
            }
        }
    }
	
	public void ShowTutorial() {
		menuControllerRef.tutorialPageRef.ShowTutorial ();
	}

    public void PlayCutScene(int id) {
        Singleton<DataManager>.Instance.SetStorySceneId(id);
        // Both values are stored in DataManager before the scene changes, then the town BGM is
        // started at volume 0.2.
        Singleton<DataManager>.Instance.SetOnSettingPage(true);
        
        //Village Change bgm
        AudioManagementSystem.Instance.Play_BGM_Town ();
        AudioManagementSystem.Instance.SetVolume (AudioChannel.BGM, 0.2f);

        // Application.LoadLevel replaces the current scene, so this page does not survive the
        // call.
        Application.LoadLevel("LoadingToStoryPage");
    }

	public void ClickToToggleSigning() {
        if(!GoogleAchievementManager.IsUserAuthenticated()) {
            // The button stays disabled until OnSignInComplete runs, so a second sign-in can't
            // start while one is pending.
            signInButtonRef.interactable = false;
            //Sign In
            GoogleAchievementManager.SignIn(delegate (bool success) {
                OnSignInComplete(success);
            });
        } else {
            //Sign Out
            GoogleAchievementManager.SignOut();
            // Sign-out is applied straight away, so the button is refreshed here rather than in a
            // callback.
            UpdateGoogleButton();
        }
	}

    private void OnSignInComplete(bool success) {
        if(success) {
            UpdateGoogleButton();
        }
        // Re-enabled on failure too; only a successful sign-in changes the art and labels.
        signInButtonRef.interactable = true;
    }

    public void ClickToPurchaseAdsRemoval() {
        menuControllerRef.ClickToPurchaseAdsRemoval(delegate (bool success) {
            OnPurchaseComplete(success);
        });
    }

    public void ClickToRestoreInAppPurchases() {
        menuControllerRef.ClickToRestoreInAppPurchases(delegate (bool success) {
            OnRestoreComplete(success);
        });
    }

    public void OnPurchaseComplete(bool success) {
        // The success flag is not used; the button state is re-read from PlayerManager instead.
        RefreshAdsRemovalButton();
    }

    public void OnRestoreComplete(bool success) {
        RefreshAdsRemovalButton();
    }

    private void RefreshAdsRemovalButton() {
        // Only greys the button out; nothing here makes it interactable again.
        if(Singleton<PlayerManager>.Instance.IsAdsRemovalActivated()) {
            adsRemovalButtonRef.interactable = false;

            var iconTrans = adsRemovalButtonRef.transform.FindChild("Icon");
            if(iconTrans != null) {
                var icon = iconTrans.GetComponent<Image>();
                icon.color = GRAY_COLOR;
            }

            var textTrans = adsRemovalButtonRef.transform.FindChild("Text");
            var text = textTrans.GetComponent<Text>();
            if(text != null) {
                text.color = GRAY_COLOR;
            }
        }
    }
}
