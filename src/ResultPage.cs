using System.Collections.Generic;
using UnityEngine;
using Galretix.Framework.Util;

/// <summary>
/// Victory or defeat page at the end of a dungeon: lists the loot and offers back to town, switch
/// dungeon and retry.
/// </summary>
public class ResultPage : MonoBehaviour
{
    public Transform itemContainerRef;

    /// <summary>
    /// items is the loot of a victory, null on defeat.
    /// </summary>
    public void ShowResult(List<Item> items)
    {
        if (items == null)
        {
            return;
        }

        foreach (Item item in items)
        {
            GameObject icon;
            if (item is SkillScroll)
            {
                Skill.SkillInfo skillInfo = Singleton<SkillManager>.Instance.GetSkillInfo((item as SkillScroll).GetSkillScrollId());
                icon = Singleton<DataManager>.Instance.GetScrollIcon(skillInfo.GetSkillType() == SkillData.SkillTypes.ACTIVE);
            }
            else if (item is ArtifactGroup.Artifact)
            {
                icon = Singleton<DataManager>.Instance.GetArtifactIcon(item.GetInfo().GetIconPath());
            }
            else
            {
                icon = Singleton<DataManager>.Instance.GetItemIcon(item.GetInfo().GetIconPath());
            }
            icon.transform.SetParent(itemContainerRef, false);
        }
    }

    public void ClickToGoToTown()
    {
        AudioManagementSystem.Instance.Play_UI_Select();
        GameManager.Instance.GoToMainMenu();
    }

    public void ClickToSwitchDungeon()
    {
        // The menu opens the dungeon map selection when this flag is set.
        Singleton<DataManager>.Instance.SetNeedToShowMapSelection(true);
        ClickToGoToTown();
    }

    public void ClickToRetry()
    {
        AudioManagementSystem.Instance.Play_UI_Select();
        GameManager.Instance.RestartGame();
    }
}
