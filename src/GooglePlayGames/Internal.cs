/*
 * Declares a callback for reporting numeric progress on an identified item, with a success
 * callback.
 */
namespace GooglePlayGames
{
	internal delegate void ReportProgress (string id, double progress, System.Action<bool> callback);
}
