/*
 * Declares what a platform client supplies: a platform configuration and a token client, with an
 * option to reset the token client.
 */
using GooglePlayGames.BasicApi;
using GooglePlayGames;
using GooglePlayGames.Native.PInvoke;
using Com.Google.Android.Gms.Common.Api;

namespace GooglePlayGames
{
  internal interface IClientImpl
  {
    PlatformConfiguration CreatePlatformConfiguration();
    TokenClient CreateTokenClient(bool reset);
  }

}
