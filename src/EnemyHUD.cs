using UnityEngine;

/// <summary>
/// World-space marker above an enemy showing its health bar, counts of incoming attacks and skills,
/// and status icons.
/// </summary>
public class EnemyHUD : MonoBehaviour
{
    // ================================================================================================================

    // Transform reference of the hitpoint background
    public Transform hpBarRef;

    // TextMesh reference of the hitpoint text
    public TextMesh hpTextRef;

    // GameObject reference of the attack indicator
    public GameObject attackIndicatorRef;

    // TextMesh reference of the number of beging attacked text
    public TextMesh attackNumberRef;

    // TextMesh reference of the shadow of number of beging attacked text
    public TextMesh attackNumberShadowRef;

    // GameObject reference of the skill indicator
    public GameObject skillIndicatorRef;

    // TextMesh reference of the number of beging casted text
    public TextMesh skillNumberRef;

    // TextMesh reference of the shadow of number of beging casted text
    public TextMesh skillNumberShadowRef;

    // GameObject reference of the alert icon
    public GameObject alertIconRef;

    // GameObject reference of the bleeding buff icon
    public GameObject bleedingBuffIconRef;

    // GameObject reference of the view icon
    public GameObject viewIconRef;

    /// <summary>
    /// Shakes the hp bar when hitpoints drop.
    /// </summary>
    public FloatingObjectWithFriction hpBarShakingRef;

    // ================================================================================================================

    // The number of being attacked
    private int numberOfBeingAttacked;

    // The number of being casted
    private int numberOfBeingCasted;

    // ================================================================================================================

    private int lastHitpoint;

    // ================================================================================================================

    // Initialization for MonoBehaviour
    private void Awake()
    {
        // Set to default state
        attackIndicatorRef.SetActive( false );
        // The shadow text copies the main text so both stay identical. Each setter below keeps
        // this pairing.
        attackNumberRef.text = string.Empty;
        attackNumberShadowRef.text = attackNumberRef.text;
        numberOfBeingAttacked = 0;

        skillIndicatorRef.SetActive( false );
        skillNumberRef.text = string.Empty;
        skillNumberShadowRef.text = skillNumberRef.text;
        numberOfBeingCasted = 0;

        HideAlertIcon();
        HideBleedingBuffIcon();
        HideViewIcon();
    }

    // ================================================================================================================

    /// <summary>
    /// Update the size of the hitpoint bar
    /// </summary>
    /// <param name="currentHitpoint">current hitpoint</param>
    /// <param name="maximumHitpoint">maximum hitpoint</param>
    public void UpdateHitpointBar( int currentHitpoint, int maximumHitpoint )
    {
        if ( currentHitpoint > 0 )
        {
            hpBarRef.gameObject.SetActive( true );
            // The bar's x scale equals the fraction of hitpoints left. For example, 30 of 120
            // gives 0.25. A maximum of 0 divides by zero.
            hpBarRef.localScale = new Vector3( (float)currentHitpoint / (float)maximumHitpoint * 1f, 1f, 1f );
            // lastHitpoint starts at 0, so the first update never shakes. Only later decreases do.
            if ( currentHitpoint < lastHitpoint )
            {
                hpBarShakingRef.StartFloating( 40f );
            }
        }
        else
        {
            // At 0 or below the bar is hidden rather than scaled to zero or to a negative width.
            hpBarRef.gameObject.SetActive( false );
        }

        // The text is optional on this prefab, so a missing reference is allowed.
        if ( hpTextRef != null ) 
        {
            hpTextRef.text = currentHitpoint + "/" + maximumHitpoint;
        }

        lastHitpoint = currentHitpoint;
    }

    // ================================================================================================================

    /// <summary>
    /// Set the number of being attacked
    /// </summary>
    /// <param name="numberOfBeingAttacked">number of being attacked</param>
    public void SetNumberOfBeingAttacked( int numberOfBeingAttacked )
    {
        this.numberOfBeingAttacked = numberOfBeingAttacked;

        // Counts of 0 or below hide the indicator and clear the text. The stored value is kept as
        // given.
        if ( this.numberOfBeingAttacked > 0 )
        {
            attackIndicatorRef.SetActive( true );
            attackNumberRef.text = "x" + this.numberOfBeingAttacked;
        }
        else
        {
            attackIndicatorRef.SetActive( false );
            attackNumberRef.text = string.Empty;
        }

        attackNumberShadowRef.text = attackNumberRef.text;
    }

    // ================================================================================================================

    /// <summary>
    /// Get the number of being attacked
    /// </summary>
    /// <returns>number of being attacked</returns>
    public int GetNumberOfBeingAttacked()
    {
        return numberOfBeingAttacked;
    }

    // ================================================================================================================

    /// <summary>
    /// Set the number of being casted
    /// </summary>
    /// <param name="numberOfBeingCasted">number of being casted</param>
    public void SetNumberOfBeingCasted( int numberOfBeingCasted )
    {
        this.numberOfBeingCasted = numberOfBeingCasted;

        // Same rule as attacks: the indicator shows only for positive counts, written like "x3".
        if ( this.numberOfBeingCasted > 0 )
        {
            skillIndicatorRef.SetActive( true );
            skillNumberRef.text = "x" + this.numberOfBeingCasted;
        }
        else
        {
            skillIndicatorRef.SetActive( false );
            skillNumberRef.text = string.Empty;
        }

        skillNumberShadowRef.text = skillNumberRef.text;
    }

    // ================================================================================================================

    /// <summary>
    /// Get the number of being casted
    /// </summary>
    /// <returns>number of being casted</returns>
    public int GetNumberOfBeingCasted()
    {
        return numberOfBeingCasted;
    }

    // ================================================================================================================

    /// <summary>
    /// Enable the alert icon
    /// </summary>
    public void ShowAlertIcon()
    {
        alertIconRef.SetActive( true );
    }

    // ================================================================================================================

    /// <summary>
    /// Disable the alert icon
    /// </summary>
    public void HideAlertIcon()
    {
        alertIconRef.SetActive( false );
    }

    // ================================================================================================================

    /// <summary>
    /// Enable the bleeding buff icon
    /// </summary>
    public void ShowBleedingBuffIcon()
    {
        bleedingBuffIconRef.SetActive( true );
    }

    // ================================================================================================================

    /// <summary>
    /// Disable the bleeding buff icon
    /// </summary>
    public void HideBleedingBuffIcon()
    {
        bleedingBuffIconRef.SetActive( false );
    }

    // ================================================================================================================

    /// <summary>
    /// Enable the view icon
    /// </summary>
    public void ShowViewIcon()
    {
        viewIconRef.SetActive( true );
    }

    // ================================================================================================================

    /// <summary>
    /// Disable the view icon
    /// </summary>
    public void HideViewIcon()
    {
        viewIconRef.SetActive( false );
    }

    // ================================================================================================================

    public void Hide()
    {
        gameObject.SetActive( false );
    }

    // ================================================================================================================
} // end class EnemyHUD
