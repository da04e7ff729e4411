namespace GooglePlayGames.BasicApi
{
  /// <summary>
  /// Where to start showing scores from when first loading a leaderboard for the first
  /// time.
  /// </summary>
  public enum LeaderboardStart
  {
    /// <summary>Scores are drawn from the top of the sorted leaderboard</summary>
    TopScores = 1,

    /// <summary>
    /// Scores are drawn to show the player's score as the center of a group of
    /// scores.  This option always centers the player, even near the top or bottom of
    /// the leaderboard.
    /// </summary>
    PlayerCentered = 2,
  }

}
