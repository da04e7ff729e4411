namespace GooglePlayGames.BasicApi
{
  /// <summary>
  /// The collection one of the  leaderboards is from: the public (global) collection
  /// or the social (connected players only) collection.
  /// </summary>
  public enum LeaderboardCollection
  {
    /// <summary>The global leaderboards collection.</summary>
    Public = 1,

    /// <summary>The social leaderboards collection.</summary>
    Social = 2,
  }

}
