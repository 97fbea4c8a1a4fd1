// Stand-in for the platform sign-in (Social.localUser): Authenticate signs in the account that the
// environment variables GAME_ACCOUNT_ID and GAME_ACCOUNT_NAME name, and fails when no id is named.
using System;

namespace UnityEngine
{
    public static class Social
    {
        public static SocialPlatforms.LocalUser localUser { get; } = new SocialPlatforms.LocalUser();
    }
}

namespace UnityEngine.SocialPlatforms
{
    public class LocalUser
    {
        public string id { get; private set; } = "";
        public string userName { get; private set; } = "";

        public void Authenticate(Action<bool> callback)
        {
            string account = Environment.GetEnvironmentVariable("GAME_ACCOUNT_ID");
            bool authenticated = !string.IsNullOrEmpty(account);
            id = authenticated ? account : "";
            userName = authenticated ? Environment.GetEnvironmentVariable("GAME_ACCOUNT_NAME") ?? "" : "";
            Debug.Log(authenticated ? "Signed in as " + id : "Sign-in failed: no account named");
            callback?.Invoke(authenticated);
        }
    }
}
