/*
 * Declares account access: email, access token, an ID token delivered by callback, and rationale
 * text.
 */
namespace GooglePlayGames
{
	internal interface TokenClient
	{
		string GetEmail();
		string GetAccessToken();
		void GetIdToken(string serverClientId, System.Action<string> idTokenCallback);
		void SetRationale(string rationale);
	}
}
