using UnityEngine;

/// <summary>
/// Turn banner: player turn, enemy turn or difficulty increase, hidden again after the duration.
/// </summary>
public class PlayerTurnEffect : MonoBehaviour
{
    public GameObject playerTurnRef;
    public GameObject enemyTurnRef;
    public GameObject difficultyIncreaseRef;

    public void PlayAnimation(bool isPlayerTurn, bool isDifficultyIncrease, float duration, System.Action onComplete)
    {
        playerTurnRef.SetActive(isPlayerTurn);
        enemyTurnRef.SetActive(!isPlayerTurn && !isDifficultyIncrease);
        difficultyIncreaseRef.SetActive(isDifficultyIncrease);

        // The game is paused (timeScale 0) while a banner shows, so the wait ignores time scale.
        LeanTween.delayedCall(duration, () =>
        {
            playerTurnRef.SetActive(false);
            enemyTurnRef.SetActive(false);
            difficultyIncreaseRef.SetActive(false);
            onComplete();
        }).setIgnoreTimeScale(true);
    }
}
