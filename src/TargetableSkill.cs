/*
 * Base for skills whose caster picks a target ground or character before the skill runs.
 * GetCastableGroundList builds the valid grounds from the owner's targeting grounds within casting
 * range, and IsMeetingConditionToCast requires at least one of them. Once the owner accepts the
 * skill, OnSkillClicked marks those grounds castable and keeps them in castableGroundList.
 * Cancelling, or selecting a character or ground, clears the marks; a selection also records the
 * target and asks the owner to use the skill. SetUp creates the list that the other members work
 * on.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class TargetableSkill : CastableSkill
{
    // ================================================================================================================

    private List<Ground> castableGroundList;

    // ================================================================================================================

    protected TargetableSkill()
        : base()
    {
    }

    // ================================================================================================================

    public override void SetUp( Skill.SkillInfo info )
    {
        // The list is created before the base SetUp runs; ClearCastableGroundList skips the list
        // while it is still null.
        castableGroundList = new List<Ground>();

        base.SetUp( info );
    }

    // ================================================================================================================

    public bool GetMustSelectTarget()
    {
        return GetInfo().GetMustSelectTarget();
    }

    // ================================================================================================================

    public void AddCastableGround( Ground castableGround )
    {
        castableGroundList.Add( castableGround );
    }

    // ================================================================================================================

    private List<Ground> GetCastableGroundList()
    {
        List<Ground> result = new List<Ground>();
        // Starts from the owner's targeting grounds within casting range, passing whether this
        // skill can go through walls.
        List<Ground> targetingGroundList = GetOwner().GetTargetingGroundList( GetCastingRange(), false, GetInfo().GetCanPassThroughWall() );
        foreach ( Ground ground in targetingGroundList )
        {
            bool isAdded = false;
            // When a target is required, only occupied grounds qualify, and player characters
            // count only if friendly fire is allowed; otherwise every ground in range qualifies.
            if ( GetInfo().GetMustSelectTarget() )
            {
                Character groundOccupier = ground.GetOccupier();
                if ( groundOccupier != null )
                {
                    if ( GetInfo().GetCanBeFriendlyFire() || groundOccupier.GetIsPlayer() == false )
                    {
                        isAdded = true;
                    }
                }
            }
            else
            {
                isAdded = true;
            }

            if ( isAdded )
            {
                // For a target, every ground its occupier covers is added, and Contains stops
                // duplicates. A character covering 4 grounds with 2 of them in range gets visited
                // twice, but its 4 grounds are added once.
                if ( GetInfo().GetMustSelectTarget() )
                {
                    Character groundOccupier = ground.GetOccupier();
                    List<Ground> groundOccupiedGroundList = groundOccupier.GetOccupiedGroundList();
                    foreach ( Ground groundOccupiedGround in groundOccupiedGroundList )
                    {
                        if ( result.Contains( groundOccupiedGround ) == false )
                        {
                            result.Add( groundOccupiedGround );
                        }
                    }
                }
                else
                {
                    result.Add( ground );
                }
            }
        }

        return result;
    }

    // ================================================================================================================

    public override bool IsMeetingConditionToCast()
    {
        // Rebuilds the full list on each call, so the answer reflects current positions and
        // occupiers.
        return GetCastableGroundList().Count > 0;
    }

    // ================================================================================================================

    public override bool OnSkillClicked()
    {
        // Grounds are marked only if the owner accepts the skill; the method returns false in
        // either case.
        if ( GetOwner().ChooseSkill( this ) == true )
        {
            List<Ground> castableGroundList = GetCastableGroundList();
            // A fresh list holds exactly the grounds marked here, which are the ones
            // ClearCastableGroundList later unmarks.
            this.castableGroundList = new List<Ground>();
            foreach ( Ground castableGround in castableGroundList )
            {
                castableGround.SetIsCastable( true );
                this.castableGroundList.Add( castableGround );
            }
        }

        return false;
    }

    // ================================================================================================================

    public override bool OnSkillCancelled()
    {
        // Unmarks the castable grounds and drops any recorded target characters and grounds.
        ClearCastableGroundList();
        ClearTargetCharacterList();
        ClearTargetGroundList();

        return true;
    }

    // ================================================================================================================

    public override void OnTargetSelected( Character targetCharacter )
    {
        // Marks are cleared before UseSkill, so the highlighted grounds do not stay castable while
        // the skill runs.
        ClearCastableGroundList();
        AddTargetCharacter( targetCharacter );

        // Owner will start to use the skill
        GetOwner().UseSkill( this );
    }

    // ================================================================================================================

    public override void OnGroundSelected( Ground targetGround )
    {
        // Handles a ground target the same way as a character target.
        ClearCastableGroundList();
        AddTargetGround( targetGround );

        // Owner will start to use the skill
        GetOwner().UseSkill( this );
    }

    // ================================================================================================================

    public void ClearCastableGroundList()
    {
        if ( castableGroundList != null )
        {
            foreach ( Ground castableGround in castableGroundList )
            {
                castableGround.SetIsCastable( false );
            }
            castableGroundList.Clear();
        }
    }

    // ================================================================================================================

    protected class TargetExecutionData
    {
        /// <summary>
        /// Pairs a skill's execution data with a target index; both are set only in the constructor
        /// and are read back through getters.
        /// </summary>
        private Skill.SkillExecutionData _skillData;
        private int _targetIndex;

        public TargetExecutionData( Skill.SkillExecutionData _skillData, int _targetIndex )
        {
            this._skillData = _skillData;
            this._targetIndex = _targetIndex;
        }

        public Skill.SkillExecutionData GetSkillData()
        {
            return _skillData;
        }

        public int GetTargetIndex()
        {
            return _targetIndex;
        }
    } // end class TargetExecutionData

    // ================================================================================================================
} // end class TargetableSkill
