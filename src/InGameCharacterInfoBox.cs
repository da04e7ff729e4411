/*
 * Fills an info box from a Character's basic info and current stats. It then mirrors and shifts
 * the background and contents into one of four orientations and pushes the box up or down to keep
 * it between Y limits supplied by GameUiManager. Start saves the arrow's resting local position
 * and an edge margin that SetUp relies on. SetUp moves the whole box but pins the arrow to its
 * earlier world position, hiding the arrow when it lands too near a limit. Reset restores the
 * neutral layout and the arrow, so each SetUp starts from the same state.
 */
using UnityEngine;
using UnityEngine.UI;


using Galretix.Framework.Util;

public class InGameCharacterInfoBox : MonoBehaviour
{
    // ================================================================================================================

    // Reference of the Image of the figure
    public Image figureRef;

    // Reference of the Text of the name
    public Text nameRef;

    // Reference of the Text of the attack type
    public Text attackTypeRef;

    // Reference of the Text of the hitpoint
    public Text hitpointRef;

    // Reference of the Text of the stat values 1
    public Text statValues1;

    // Reference of the Text of the stat values 2
    public Text statValues2;

    // Reference of the background
    public RectTransform backgroundRef;

    // Reference of the info
    public Transform infoRef;

    // Reference of the Arrow
    public Transform arrowRef;

    ///////////////////////////////////////////////////////////////////////////////
    #region Data
    ///////////////////////////////////////////////////////////////////////////////
    public Transform maxPosXRef;

    public Transform minPosYRef;

    public Transform minPosYRef2;

    private Vector3 arrowOriginalPos;
    private float arrowPosOffsetY;
    #endregion // Data

    // ================================================================================================================

    private void Start()
    {
        // Guarded so that a box without an arrow assigned can still start.
        if ( arrowRef != null )
        {
            arrowOriginalPos = arrowRef.localPosition;
        }

        // The margin is 20 canvas units turned into world units by the canvas Y scale, because
        // SetUp compares it with world positions; at scale 0.5 it is 10.
        arrowPosOffsetY = 20f * GameUiManager.Instance.canvasRef.transform.localScale.y;
    }

    // ================================================================================================================

    public void SetUp( Character selectedCharacter, OrientationTypes orientationType = OrientationTypes.NONE )
    {
        CharacterInfo characterInfo = selectedCharacter.GetBasicInfo();
        CharacterStats characterStats = selectedCharacter.GetCurrentStats();

        // Set the figure
        figureRef.sprite = Resources.Load<Sprite>( characterInfo.GetCharacterFigurePath() );

        // Update the name
        nameRef.text = characterInfo.GetCharacterName() + " (Lv. " + selectedCharacter.GetCharacterLevel() + ")";

        // For any other attack type the text keeps whatever the previous SetUp wrote.
        if ( characterInfo.GetAttackType() == CharacterData.AttackTypes.MELEE )
        {
            attackTypeRef.text = "• Melee Attack";
        }
        else if ( characterInfo.GetAttackType() == CharacterData.AttackTypes.RANGED )
        {
            attackTypeRef.text = "• Ranged Attack";
        }

        // Shows current over maximum hitpoint, for example "HP: 12 / 30".
        hitpointRef.text = "HP: " + selectedCharacter.GetCurrentHitpoint() + " / " + characterStats.GetHitpoint();

        // Each line holds only a value, in a fixed order: action point, damage, range and defense
        // here, then hit, dodge, critical and block in the second text; any labels beside them
        // must follow the same order.
        string statValuesString1 = ": " + characterStats.GetActionPoint();
        statValuesString1 += "\n: " + characterStats.GetAttackDamage();
        statValuesString1 += "\n: " + characterStats.GetAttackRange();
        statValuesString1 += "\n: " + characterStats.GetDefense();
        statValues1.text = statValuesString1;

        string statValuesString2 = ": " + characterStats.GetHit();
        statValuesString2 += "\n: " + characterStats.GetDodge();
        statValuesString2 += "\n: " + characterStats.GetCritical();
        statValuesString2 += "\n: " + characterStats.GetBlock();
        statValues2.text = statValuesString2;

        // Change the direction of the character info box
        if ( orientationType == OrientationTypes.UP_LEFT )
        {
            // Negative scale mirrors the background: left orientations flip X and move the
            // background to -291 and the contents to -312; up orientations flip Y and sit at 2.5,
            // and down orientations sit at -111. NONE leaves the current layout untouched.
            backgroundRef.localScale = new Vector3( -1, -1, 1 );
            backgroundRef.localPosition = new Vector3( -291f, 2.5f, 0 );

            infoRef.localPosition = new Vector3( -312f, 2.5f, 0 );
        }
        else if ( orientationType == OrientationTypes.UP_RIGHT )
        {
            backgroundRef.localScale = new Vector3( 1, -1, 1 );
            backgroundRef.localPosition = new Vector3( 0, 2.5f, 0 );

            infoRef.localPosition = new Vector3( 0, 2.5f, 0 );
        }
        else if ( orientationType == OrientationTypes.DOWN_LEFT )
        {
            backgroundRef.localScale = new Vector3( -1, 1, 1 );
            backgroundRef.localPosition = new Vector3( -291f, -111f, 0 );

            infoRef.localPosition = new Vector3( -312f, -111f, 0 );
        }
        else if ( orientationType == OrientationTypes.DOWN_RIGHT )
        {
            backgroundRef.localScale = new Vector3( 1, 1, 1 );
            backgroundRef.localPosition = new Vector3( 0, -111f, 0 );

            infoRef.localPosition = new Vector3( 0, -111f, 0 );
        }

        // Clamp
        if ( minPosYRef != null && minPosYRef2 != null ) {

            // Both limits are world Y values supplied by GameUiManager.
            float minPosY = GameUiManager.Instance.GetCharacterInfoBoxMinPosY();
            float maxPosY = GameUiManager.Instance.GetCharacterInfoBoxMaxPosY();
            float currentPosY = 0;
            float lastPosY = 0;

            // The box's low edge depends on orientation: for down or NONE, minPosYRef is the low
            // edge and minPosYRef2 the high edge, and up orientations swap them because the
            // background is flipped vertically.
            if ( orientationType != OrientationTypes.UP_LEFT && orientationType != OrientationTypes.UP_RIGHT )
            {
                currentPosY = minPosYRef.position.y;
                lastPosY = minPosYRef2.position.y;
            }
            else
            {
                currentPosY = minPosYRef2.position.y;
                lastPosY = minPosYRef.position.y;
            }

            // The arrow's world position is saved before the box moves and restored afterwards, so
            // the arrow keeps pointing at the same spot while the box shifts.
            Vector3 prevArrowPos = arrowRef.position;

            // A low edge below the limit lifts the box by the gap; an edge at 80 with a limit of
            // 100 lifts it by 20.
            if ( currentPosY < minPosY )
            {
                float diffY = minPosY - currentPosY;
                transform.position += Vector3.up * diffY;
            }

            // Compares the high edge as it was read before any upward shift; if both checks fire,
            // their shifts add together.
            if ( lastPosY > maxPosY )
            {
                float diffY = lastPosY - maxPosY;
                transform.position -= Vector3.up * diffY;
            }

            arrowRef.position = prevArrowPos;

            // The arrow is hidden when it lies within the margin of either limit, and it stays
            // hidden until Reset.
            if ( arrowRef.position.y < minPosY + arrowPosOffsetY || arrowRef.position.y > maxPosY - arrowPosOffsetY )
            {
                arrowRef.gameObject.SetActive( false );
            }
        }
    }

    // ================================================================================================================

    public void Reset()
    {
        // Restores the unflipped scale and zero offsets, so orientation values from the last SetUp
        // do not carry over.
        backgroundRef.localScale = new Vector3( 1, 1, 1 );
        backgroundRef.localPosition = new Vector3( 0, 0, 0 );

        infoRef.localPosition = new Vector3( 0, 0, 0 );

        // Reset the Arrow
        arrowRef.gameObject.SetActive( true );
        // Shows the arrow again and returns it to the local position saved in Start, undoing the
        // pinning done by SetUp.
        arrowRef.localPosition = arrowOriginalPos;
    }

    // ================================================================================================================

    public enum OrientationTypes {
        /// <summary>
        /// NONE skips the orientation layout, but the clamp still treats the box as facing down.
        /// </summary>
        NONE,
        UP_LEFT,
        UP_RIGHT,
        DOWN_LEFT,
        DOWN_RIGHT,
    }

    // ================================================================================================================
} // end class InGameCharacterInfoBox
