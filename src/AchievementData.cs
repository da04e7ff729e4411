/*
 * Unity asset holding one achievement's editable settings, the same values
 * Achievement.AchievementInfo takes, plus an isActive flag that defaults to true.
 */
using UnityEngine;

public class AchievementData : ScriptableObject {

    public uint achievementId;
    public int achievementTarget;
    public bool isActive = true;

    public string achievementTitle = string.Empty;
    public string achievementDescription = string.Empty;
    public string achievementClass = string.Empty;

}
