namespace GooglePlayGames.BasicApi
{
	/// <summary>
	/// Source of data when loading achievements, etc.
	/// </summary>
	public enum DataSource
	{
		/// <summary>Check cache first, then go to network.</summary>
		ReadCacheOrNetwork = 0,

		/// <summary>Go to network only.</summary>
		ReadNetworkOnly = 1,
	}
}
