/// <summary>
/// Keeps one achievement's progress: an AchievementInfo supplied through SetUp, a counter and a
/// status index, with completion meaning GetCurrentNumber has reached the info's target. Game
/// events arrive through the empty virtual hooks in the EVENT block. Subclasses override the hooks
/// they need, then call UpdateProgress to test completion. A subclass either adds to the counter or
/// overrides GetCurrentNumber to read live game state. SetUp must run before any completion check,
/// since IsAchievementCompleted reads info.
/// </summary>
public abstract class Achievement  {

    protected Achievement() {
    }

    public class AchievementInfo {

        protected uint achievementId;
        protected int achievementTarget;

        protected string achievementTitle = string.Empty;
        protected string achievementDescription = string.Empty;
        protected string achievementClass = string.Empty;

        public AchievementInfo(uint achievementId, string achievementTitle, string achievementDescription, int achievementTarget, 
            string achievementClass) {

            this.achievementId = achievementId;
            this.achievementTitle = achievementTitle;
            this.achievementDescription = achievementDescription;
            this.achievementTarget = achievementTarget;
            this.achievementClass = achievementClass;
        }

        public uint GetAchievementId() {
            return achievementId;
        }

        public string GetAchievementTitle() {
            return achievementTitle;
        }

        /// <summary>
        /// Fills the "[n]" placeholder of the stored description with the target; a positive target
        /// gets group separators, so 1500 in an en-US culture becomes "1,500".
        /// </summary>
        public string GetAchievementDescription() {
            string target = string.Empty;

            // Zero and negative targets skip the "#,#" pattern, because that pattern formats 0 as
            // an empty string; the plain ToString keeps "0".
            if (achievementTarget > 0)
            {
                target = achievementTarget.ToString("#,#");
            }
            else {
                target = achievementTarget.ToString();
            }

            // Replaces every "[n]"; a description without the placeholder comes back unchanged.
            string handledDescription = achievementDescription.Replace("[n]", target);

            return handledDescription;

        }

        public int GetAchievementTarget() {
            return achievementTarget;
        }

        public string GetAchievementClass() {
            return achievementClass;
        }
    }

    private AchievementInfo info;
    private int currentNumber;
    /// <summary>
    /// Only stored and returned here; nothing in this class reads it.
    /// </summary>
    private int statusIndex;

    public void SetUp(AchievementInfo info) {
        this.info = info;
    }

    public AchievementInfo GetInfo() {
        return info;
    }

    public void SetCurrentNumber(int currentNumber) {
        this.currentNumber = currentNumber;
    }

    public void IncreaseCurrentNumber() {
        currentNumber++;
    }

    public void IncreaseCurrentNumber(int amount)
    {
        currentNumber += amount;
    }

    public void SetStatusIndex(int statusIndex) {
        this.statusIndex = statusIndex;
    }

    public int GetStatusIndex() {
        return statusIndex;
    }

    public virtual int GetCurrentNumber() {
        return currentNumber;
    }

    /// <summary>
    /// True once progress meets or exceeds the target, so a target of 0 or less counts as complete
    /// from the start.
    /// </summary>
    public bool IsAchievementCompleted() {
        return GetCurrentNumber() >= this.info.GetAchievementTarget();
    }

    /**************************** EVENT *******************************/

    public virtual void OnMonsterKilled() {

    }

    public virtual void OnGoldGained(int amount) {
    }

    public virtual void OnTutorialCompleted(int tutorialId) {
    }

    public virtual void OnArtifactSetUpdated() {
    }

    public virtual void OnLearnedSkillUpdated() {
    }

    public virtual void OnCompletedDungeonUpdated() {
    }

    public virtual void UpdateProgress() {
    }

    /***************************** END EVENT ****************************/

}
