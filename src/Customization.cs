/*
 * Shows the current values of four sliders as whole numbers and opens or closes a skill picker
 * panel. Start fills every label once from its slider. After that, each public On...Changed method
 * redraws just its own label, so the labels stay current only if those methods are called when the
 * sliders move. Each label scales the slider value by a fixed factor and rounds it; for a 0 to 1
 * slider, hitpoint and action point show 1 to 30, attack range 0 to 9 and attack cost 0 to 5.
 */
using UnityEngine;
using UnityEngine.UI;

public class Customization : MonoBehaviour
{
    // ================================================================================================================

    public Slider hitpointSliderRef;
    public Text hitpointTextRef;

    public Slider actionPointSliderRef;
    public Text actionPointTextRef;

    public Slider attackRangeSliderRef;
    public Text attackRangeTextRef;

    public Slider attackCostSliderRef;
    public Text attackCostTextRef;

    public GameObject skillListSelection;
    public Image[] skillImageList;

    private int skillPageindex;

    // ================================================================================================================

    void Start()
    {
        // The skill page index starts at 0 every time the component starts.
        skillPageindex = 0;

        UpdateHitpoint();
        UpdateActionPoint();
        UpdateAttackRange();
        UpdateAttackCost();
    }

    // ================================================================================================================

    // Callback when the hitpoint is changed
    public void OnHitpointChanged()
    {
        UpdateHitpoint();
    }

    // ================================================================================================================

    // Update the hitpoint
    private void UpdateHitpoint()
    {
        // Maps 0..1 onto 1..30: 0.5 gives 0.5 * 29 + 1 = 15.5, and RoundToInt sends ties to the
        // even number, so 16 is shown.
        hitpointTextRef.text = Mathf.RoundToInt( hitpointSliderRef.value * 29f + 1f ).ToString();
    }

    // ================================================================================================================

    // Callback when the action point is changed
    public void OnActionPointChanged()
    {
        UpdateActionPoint();
    }

    // ================================================================================================================

    // Update the action point
    private void UpdateActionPoint()
    {
        // Uses the same 1..30 mapping as hitpoint, so 0 shows 1 and 1 shows 30.
        actionPointTextRef.text = Mathf.RoundToInt( actionPointSliderRef.value * 29f + 1f ).ToString();
    }

    // ================================================================================================================

    /// <summary>
    /// Callback when the attack range is changed
    /// </summary>
    public void OnAttackRangeChanged()
    {
        UpdateAttackRange();
    }

    // ================================================================================================================

    /// <summary>
    /// Update the attack range
    /// </summary>
    private void UpdateAttackRange()
    {
        // Has no +1 offset, so the left end shows 0; 0.25 gives 2.25, shown as 2.
        attackRangeTextRef.text = Mathf.RoundToInt( attackRangeSliderRef.value * 9f ).ToString();
    }

    // ================================================================================================================

    /// <summary>
    /// Callback when the attack cost is changed
    /// </summary>
    public void OnAttackCostChanged()
    {
        UpdateAttackCost();
    }

    // ================================================================================================================

    /// <summary>
    /// Update the attack cost
    /// </summary>
    private void UpdateAttackCost()
    {
        // Maps 0..1 onto 0..5; 0.3 gives 1.5, which rounds to even as 2, and 0.5 gives 2.5, which
        // also shows as 2.
        attackCostTextRef.text = Mathf.RoundToInt( attackCostSliderRef.value * 5f ).ToString();
    }

    // ================================================================================================================

    /// <summary>
    /// Callback when the add skills button is clicked
    /// </summary>
    public void OnAddSkillButtonClicked()
    {
        // Only activates the panel; CloseSkillSelection deactivates it again.
        skillListSelection.SetActive( true );
    }

    // ================================================================================================================

    /// <summary>
    /// Clsoe the skill selection
    /// </summary>
    public void CloseSkillSelection()
    {
        skillListSelection.SetActive( false );
    }

    // ================================================================================================================
} // end class Customization
