namespace GooglePlayGames.BasicApi
{
  /// <summary>
  /// Time span that the leaderboards for.  Only the play leaderboards started after the Play
  ///  Games console was set up will be impacted.
  /// </summary>
  public enum LeaderboardTimeSpan
  {
    /// <summary>Last day</summary>
    Daily = 1,

    /// <summary>Last week</summary>
    Weekly = 2,

    /// <summary>All time</summary>
    AllTime = 3,
  }
}
