/*
 * Turns left-mouse clicks on the board into ground selections and routes control-panel button
 * presses to GameManager and GameUiManager. Update raycasts from the cursor only when the pointer
 * is not over UI and sits above controlPanelY. With info mode off, a ground is selected on release
 * only if press and release hit the same ground, and while the button is held that ground's row
 * and column are flagged as position markers. isInputEnabled gates the execute button and
 * isExecuting blocks skill clicks; both are also set from outside through their setters.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class InputManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; any later instance destroys its own GameObject in Awake.
    /// </summary>
    public static InputManager Instance { get; private set; }

    bool isInputEnabled;
    bool isExecuting;
    /// <summary>
    /// Screen height in pixels below which clicks count as hitting the control panel, not the
    /// board; it stays 0 until AdjustControlPanelY is called.
    /// </summary>
    float controlPanelY;

    /// <summary>
    /// Recorded on each press or release not over UI, so a held button reports movement only once
    /// the cursor leaves this point.
    /// </summary>
    Vector3 lastMouseDownPos;

    Ground lastSelectedGround;
    /// <summary>
    /// Ground hit on press; cleared on every release, so a selection needs both press and release
    /// on the same ground.
    /// </summary>
    Ground mouseDownSelectedGround;

    /// <summary>
    /// Invoked after an undo for a selected character; may be left null.
    /// </summary>
    public Action UndoCallback;
    public Action ExecuteCallback;

    /// <summary>
    /// Grounds currently flagged as markers, kept so HidePositionMarkers resets exactly those.
    /// </summary>
    List<Ground> positionMarkerGroundList;

    private void Awake()
    {
        // Unity's object bool is false for destroyed objects too, so a destroyed previous instance
        // lets a new one take over.
        if (Instance)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;

        lastSelectedGround = null;
        mouseDownSelectedGround = null;
        positionMarkerGroundList = new List<Ground>();
    }

    public void AdjustControlPanelY(float panelY)
    {
        // Converts the panel height from canvas units to screen pixels by the canvas scale, e.g.
        // panelY 200 at scale 1.5 gives 300.
        controlPanelY = panelY * GameManager.Instance.canvasRef.GetComponent<RectTransform>().localScale.y;
    }

    private void Update()
    {
        var mouseLeftButtonDown = Input.GetMouseButtonDown(0);
        var mouseLeftButtonUp = Input.GetMouseButtonUp(0);

        if (mouseLeftButtonDown || mouseLeftButtonUp)
        {
            if (mouseLeftButtonDown)
            {
                // Fires on every press, even one over UI.
                GameUiManager.Instance.OnPointerDown();
            }

            // Presses and releases over any UI element skip the board logic entirely.
            if (!EventSystem.current.IsPointerOverGameObject())
            {
                // Input.mousePosition counts y from the bottom of the screen, so the panel strip
                // lies at the bottom.
                if (Input.mousePosition.y > controlPanelY)
                {
                    RaycastHit hit;
                    var ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                    // Ray length is 100 units, and only colliders tagged "Ground" are handled.
                    if (Physics.Raycast(ray, out hit, 100) && hit.collider.CompareTag("Ground"))
                    {
                        var ground = hit.collider.GetComponent<Ground>();

                        // In info mode any hit ground is selected at once on press, ignoring the
                        // clickable flags and the press/release pairing.
                        if (!GameUiManager.Instance.GetIsInfoEnabled())
                        {
                            if (ground.GetIsClickable() && (ground.GetIsSelectable() || ground.GetIsAttackable() || ground.GetIsCastable()))
                            {
                                if (mouseLeftButtonDown)
                                {
                                    // Only the first press is kept until a release clears it,
                                    // which also stops markers being added twice.
                                    if (mouseDownSelectedGround == null)
                                    {
                                        mouseDownSelectedGround = ground;
                                        ShowPositionMarkers(ground);
                                    }
                                }
                                else if (mouseLeftButtonUp)
                                {
                                    if (ground == mouseDownSelectedGround)
                                    {
                                        GameManager.Instance.OnGroundSelected(ground, false, true, false);
                                        lastSelectedGround = ground;
                                    }
                                }
                            }
                        }
                        else if (mouseLeftButtonDown)
                        {
                            GameManager.Instance.OnGroundSelected(ground, false, true, false);
                        }
                    }
                }

                // Set for both press and release frames.
                lastMouseDownPos = Input.mousePosition;
            }
        }
        else if (Input.GetMouseButton(0) && Input.mousePosition != lastMouseDownPos)
        {
            // Runs only on frames with neither press nor release while the button is held and the
            // cursor has moved.
            GameUiManager.Instance.OnPointerMove();
        }

        if (mouseLeftButtonUp)
        {
            // Runs on every release, including over UI or off the board, so markers never outlive
            // the press.
            HidePositionMarkers();

            mouseDownSelectedGround = null;
        }
    }

    /// <summary>
    /// Flags every cell in the target's row and column; for a 5 by 4 map that is 9 entries, with
    /// the target cell listed twice. Null cells are skipped, and grounds are appended to
    /// positionMarkerGroundList without clearing it first.
    /// </summary>
    public void ShowPositionMarkers(Ground targetGround)
    {
        var targetPosition = targetGround.GetGroundPosition();
        var width = GameManager.Instance.GetMapWidth();
        var height = GameManager.Instance.GetMapHeight();

        var positionMarkerList = new List<Ground>();

        for (var x = 0; x < width; x++)
        {
            positionMarkerList.Add(GameManager.Instance.GetGround(x, targetPosition.GetY()));
        }

        for (var y = 0; y < height; y++)
        {
            positionMarkerList.Add(GameManager.Instance.GetGround(targetPosition.GetX(), y));
        }

        foreach (var ground in positionMarkerList)
        {
            if (ground != null)
            {
                ground.SetIsMarkedAsPositionMarker(true);
                positionMarkerGroundList.Add(ground);
            }
        }
    }

    public void HidePositionMarkers()
    {
        // Unity's null check also skips grounds destroyed since they were marked.
        foreach (var ground in positionMarkerGroundList)
        {
            if (ground != null)
            {
                ground.SetIsMarkedAsPositionMarker(false);
            }
        }

        positionMarkerGroundList.Clear();
    }

    /// <summary>
    /// Returns true only when the character accepts the skill; the current skill is cancelled and
    /// paths hidden before that check, so a refused click still clears them.
    /// </summary>
    public bool ClickOnSkill(uint skillId)
    {
        if (!isExecuting)
        {
            var character = GameManager.Instance.GetSelectedCharacter();

            if (character != null && !character.GetIsDead())
            {
                var selectedSkill = GameManager.Instance.GetCurrentSelectedSkill();

                if (selectedSkill != null)
                {
                    selectedSkill.OnSkillCancelled();
                }

                GameManager.Instance.HidePaths(true, true);

                if (character.OnSkillClicked(skillId))
                {
                    GameUiManager.Instance.UpdateActionPoint(character);
                    GameManager.Instance.ClearAllSelectableGrounds();
                    GameManager.Instance.ShowPaths();

                    return true;
                }
            }
        }

        return false;
    }

    public void ClickOnExecuteButton()
    {
        // While disabled nothing changes; otherwise the ghost is destroyed and the buttons are
        // disabled before the character is checked, so with no living character they stay disabled
        // and ExecuteCallback is not called.
        if (!isInputEnabled)
        {
            return;
        }

        GameManager.Instance.DestroyPlanningGhost();

        GameUiManager.Instance.ShowExecutionParticle();
        GameUiManager.Instance.DisableExecuteButton();
        GameUiManager.Instance.DisableUndoActionButton();
        GameUiManager.Instance.DisableInfoToggleButton();
        GameUiManager.Instance.HideSkillPanel();

        var character = GameManager.Instance.GetSelectedCharacter();

        if (character != null && !character.GetIsDead())
        {
            GameManager.Instance.ClearAllGroundHighlight();

            // Confused takes priority over stunned, then any planned move, activated skill or
            // attack target; with none of these the turn completes straight away.
            if (character.GetIsConfusing())
            {
                isExecuting = true;
                character.ProcessMoveWithAI(GameManager.Instance.OnExecutionComplete);
                GameManager.Instance.gameViewCameraRef.FollowTarget(character.gameObject);
            }
            else if (character.GetIsStunned())
            {
                isExecuting = true;
                GameManager.Instance.OnExecutionComplete();
            }
            else if (character.GetPathHistoryCount() > 1 || character.HasActivatedSkill() || character.GetSelectedAttackTargetList().Count > 0)
            {
                isExecuting = true;

                var moveDataList = new List<Character.UnitPosition>();

                // More than one history entry means the character planned at least one step.
                if (character.GetPathHistoryCount() > 1)
                {
                    var groundHistories = new Ground[character.GetPathHistoryCount()];
                    character.GetPathHistory().CopyTo(groundHistories, 0);

                    // moveDataList gets the history in reverse of the copied order.
                    for (var i = groundHistories.Length - 1; i >= 0; i--)
                    {
                        moveDataList.Add(groundHistories[i].GetGroundPosition());
                    }

                    // move physical GameObject ready for execution
                    var lastDestination = groundHistories[groundHistories.Length - 1].transform.position;
                    character.transform.position = new Vector3(lastDestination.x, 0.5f, lastDestination.z);
                }
                else
                {
                    // With no movement a single-entry list of the current ground still routes
                    // skills and attacks through ProcessMove.
                    moveDataList.Add(character.CurrentGround.GetGroundPosition());
                }
                
                GameManager.Instance.gameViewCameraRef.LookAt(character.transform.position, false, true, null);
                GameManager.Instance.gameViewCameraRef.FollowTarget(character.gameObject);

                character.SetIsWeaponBroken(false);

                // OnExecutionComplete is passed as the callback for when the move data has been
                // processed.
                character.ProcessMove(new Character.MoveData(moveDataList, 0, GameManager.Instance.OnExecutionComplete));
                GameManager.Instance.ClearAllSelectableGrounds();
            }
            else
            {
                GameManager.Instance.ClearAllSelectableGrounds();
                GameManager.Instance.OnExecutionComplete();
            }

            // Runs after every branch for a living character, including the stunned and idle ones
            // where OnExecutionComplete has already been called synchronously.
            if (ExecuteCallback != null)
            {
                ExecuteCallback();
            }
        }
    }

    public void ClickOnUndoActionButton()
    {
        var character = GameManager.Instance.GetSelectedCharacter();

        if (character != null)
        {
            // Shadows the field; this is the character's own record, not the one Update stores.
            var lastSelectedGround = character.GetLastSelectedGround();

            if (lastSelectedGround != null)
            {
                GameManager.Instance.OnGroundSelected(lastSelectedGround, true, true, true);
            }
            else
            {
                // Falls back to the character's current ground when it has no last selection.
                GameManager.Instance.OnGroundSelected(GameManager.Instance.GetSelectedCharacter().CurrentGround, true, true, true);
            }

            if (UndoCallback != null)
            {
                UndoCallback();
            }
        }
    }

    public void ClickOnSettingButton()
    {
        GameUiManager.Instance.ShowSettingBoard();
    }

    public void UpgradeSkill(uint skillId)
    {
        var character = GameManager.Instance.GetSelectedCharacter();

        if (character != null && !character.GetIsDead())
        {
            var skill = character.GetSkill(skillId);

            // Raises the level by exactly one and does nothing once the maximum is reached.
            if (skill.GetLevel() < skill.GetInfo().GetMaxLevel())
            {
                skill.SetLevel(skill.GetLevel() + 1);

                var skillButton = GameUiManager.Instance.GetSkillButton(skillId);

                skillButton.UpdateSkillLevel(skill);

                // Disables the upgrade button as soon as this upgrade reaches the maximum, not on
                // the next click.
                if (skill.GetLevel() >= skill.GetInfo().GetMaxLevel())
                {
                    skillButton.DisableUpgradeButton();
                }

                // Refreshes hitpoint and action point displays after the level change.
                GameUiManager.Instance.UpdateHitpoint(character);
                GameUiManager.Instance.UpdateActionPoint(character);
            }
        }
    }

    public void SetIsInputEnabled(bool isInputEnabled)
    {
        this.isInputEnabled = isInputEnabled;
    }

    public bool GetIsInputEnabled()
    {
        return isInputEnabled;
    }

    /// <summary>
    /// Within this class isExecuting is set to true only by ClickOnExecuteButton; this setter is
    /// the only way it returns to false.
    /// </summary>
    public void SetIsExecuting(bool isExecuting)
    {
        this.isExecuting = isExecuting;
    }

    public bool GetIsExecuting()
    {
        return isExecuting;
    }

    public Vector3 GetLastMouseDownPos()
    {
        return lastMouseDownPos;
    }
}
