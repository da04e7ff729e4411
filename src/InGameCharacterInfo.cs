using UnityEngine;
using UnityEngine.UI;

using Galretix.Framework.Util;

/// <summary>
/// Panel for the selected player character, showing its figure, level, and health and action point
/// bars with shake and glow feedback.
/// </summary>
public class InGameCharacterInfo : MonoBehaviour
{
    // ================================================================================================================

    // Reference of the figure
    public Image figureRef;

    // Reference of the level
    public Text levelRef;

    // Reference of the name
    public Text nameRef;

    // Reference of the hitpoint bar
    public RectTransform hpBarRef;

    // Reference of the hitpoint text
    public Text hpTextRef;

    // Reference of the action point bar
    public RectTransform apBarRef;

    // Reference of the action point text
    public Text apTextRef;

    // Reference of the hp bar glow fx
    public GameObject hpBarGlowRef;

    // Reference of the ap bar glow fx
    public GameObject apBarGlowRef;

    // ================================================================================================================

    private Character selectedCharacter;

    // ================================================================================================================

    private int lastDisplayedHitpoint = -1;

    /// <summary>
    /// Both last-shown values start at -1, so the first update always counts as a change and sets
    /// the glow state, but never shakes.
    /// </summary>
    private int lastDisplayedActionPoint = -1;

    // ================================================================================================================

    public void SetSelectedCharacter( Character selectedCharacter )
    {
        this.selectedCharacter = selectedCharacter;
    }

    // ================================================================================================================

    /// <summary>
    /// Update the character info
    /// </summary>
    public void UpdateCharacterInfo()
    {
        // The frame sprite is the figure path with "_Frame" added. A missing sprite loads as null.
        figureRef.sprite = Resources.Load<Sprite>( selectedCharacter.GetBasicInfo().GetCharacterFigurePath() + "_Frame" );
        nameRef.text = selectedCharacter.GetBasicInfo().GetCharacterName().ToUpper();
    }

    // ================================================================================================================

    /// <summary>
    /// Update the character level
    /// </summary>
    public void UpdateCharacterLevel()
    {
        // The level is DataManager's battle level, the one GameManager.SpawnPlayer spawns the hero at.
        levelRef.text = Singleton<DataManager>.Instance.GetCharacterLevel().ToString();
    }

    // ================================================================================================================

    /// <summary>
    /// Update the character hitpoint
    /// </summary>
    public void UpdateHitpoint()
    {
        CharacterStats characterStats = selectedCharacter.GetCurrentStats();
        int currentHitpoint = selectedCharacter.GetCurrentHitpoint();

        // CAUTION: the original background is set to 185
        hpBarRef.SetWidth( ( (float)currentHitpoint / (float)characterStats.GetHitpoint() ) * 185 );
        // For example, 46 of 92 hitpoints gives a width of 0.5 × 185, which is 92.5. A maximum of
        // 0 divides by zero.
        hpTextRef.text = currentHitpoint + " / " + characterStats.GetHitpoint();

        // Shake the bar when loosing hitpoint
        if ( lastDisplayedHitpoint > currentHitpoint )
        {
            GameUiManager.Instance.hpBarContainerRef.StartFloating( 40f );
        }

        // Update the glow effect
        if ( currentHitpoint != lastDisplayedHitpoint ) {

            // The glow pulses only while partly damaged. It is hidden at full health and at 0.
            if ( currentHitpoint < characterStats.GetHitpoint() && currentHitpoint > 0 ) {

                hpBarGlowRef.SetActive( true );
                // The glow scales up, then back to 1 in OnHpBarGlowScaleComplete, giving a 0.2 s
                // pulse that follows time scale.
                LeanTween.scale( hpBarGlowRef, new Vector3( 1.5f, 1.5f, 1f ), 0.1f ).setOnComplete( OnHpBarGlowScaleComplete ).setIgnoreTimeScale( false );
            }
            else {

                hpBarGlowRef.SetActive( false );
            }
        }

        lastDisplayedHitpoint = currentHitpoint;
    }

    // ================================================================================================================

    /// <summary>
    /// Callback when the glow effect in the hp bar is completed
    /// </summary>
    private void OnHpBarGlowScaleComplete() {

        LeanTween.scale( hpBarGlowRef, Vector3.one, 0.1f ).setIgnoreTimeScale( false );
    }

    // ================================================================================================================

    /// <summary>
    /// Update the character action point
    /// </summary>
    public void UpdateActionPoint()
    {
        CharacterStats characterStats = selectedCharacter.GetCurrentStats();
        int currentActionPoint = selectedCharacter.GetCurrentActionPoint();

        // CAUTION: the original background is set to 185
        apBarRef.SetWidth( ( (float)currentActionPoint / (float)characterStats.GetActionPoint() ) * 185 );
        apTextRef.text = currentActionPoint + " / " + characterStats.GetActionPoint();

        // Shake the bar when loosing action point
        if ( lastDisplayedActionPoint > currentActionPoint )
        {
            GameUiManager.Instance.apBarContainerRef.StartFloating( 40f );
        }

        // Update the glow effect
        if ( currentActionPoint != lastDisplayedActionPoint ) {

            // Same rule as hitpoints. The glow shows only for action points strictly between 0 and
            // the maximum.
            if ( currentActionPoint < characterStats.GetActionPoint() && currentActionPoint > 0 ) {

                apBarGlowRef.SetActive( true );
                LeanTween.scale( apBarGlowRef, new Vector3( 1.5f, 1.5f, 1f ), 0.1f ).setOnComplete( OnApBarGlowScaleComplete ).setIgnoreTimeScale( false );
            }
            else {

                apBarGlowRef.SetActive( false );
            }
        }

        lastDisplayedActionPoint = currentActionPoint;
    }

    // ================================================================================================================

    /// <summary>
    /// Callback when the glow effect in the ap bar is completed
    /// </summary>
    private void OnApBarGlowScaleComplete() {

        LeanTween.scale( apBarGlowRef, Vector3.one, 0.1f ).setIgnoreTimeScale( false );
    }

    // ================================================================================================================

    /// <summary>
    /// Update the character stats
    /// </summary>
    public void UpdateCharacterStats()
    {
        CharacterStats characterStats = selectedCharacter.GetCurrentStats();

        UpdateHitpoint();
        UpdateActionPoint();
    }

    // ================================================================================================================
} // end class InGameCharacterInfo
