/*
 * Exchanges an OAuth authorization code for tokens by posting to "oauth/token", then stores the
 * response in the shared static RemoteQueryBase.AccessTokenInfo and persists it through
 * SaveAccesInfoToRoamingSettings. TryConnectOffline restores that state from the cached JSON in
 * Preferences without any network call. Disconnect undoes all three pieces: the cache, the
 * in-memory token and the saved callback URL. LastUsedCallBackUrl keeps the redirect URI in
 * Preferences so RefreshTokenQuery can send the same one later.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using Newtonsoft.Json;
using Microsoft.Maui.Storage;

namespace MIROVIA.DataAccess.Login
{
    public class LoginQueryResponse
    {
        public string access_token { get; set; }
        public string token_type { get; set; }
        public int expires_in { get; set; }
        public string refresh_token { get; set; }
        public string scope { get; set; }
        public int created_at { get; set; }
    }


    public class LoginQuery : RemoteQueryBase
    {
        public class LoginQueryParameter
        {
            public string code { get; set; }
            public string client_id { get; set; }
            public string client_secret { get; set; }
            public string grant_type { get; set; }
            public string redirect_uri { get; set; }
        }

        private readonly string _code;
        private readonly string _callbackUrlUsed;

        protected override string UriSuffix
        {
            get
            {
                return "oauth/token";
            }
        }
        public LoginQuery(string code, string callbackUrlUsed)
        {
            _code = code;
            _callbackUrlUsed = callbackUrlUsed;
            // Sets DoNotSendTraktAuthentInfo so this token request goes out without the base
            // class's auth info.
            DoNotSendTraktAuthentInfo = true;
        }

        public static bool TryConnectOffline()
        {
            var accesToke = Preferences.Default.Get(RemoteQueryBase.AccessTokenCachedKey, string.Empty);
            if (!string.IsNullOrEmpty(accesToke))
            {
                var accessTokenInfo = JsonConvert.DeserializeObject<LoginQueryResponse>(accesToke);
                // A cached entry is accepted only if both the access and refresh tokens are
                // non-empty; JSON that deserializes to null also fails here, and AccessTokenInfo
                // is then left unchanged.
                var tokenInfoOk = !string.IsNullOrEmpty(accessTokenInfo?.access_token) && !string.IsNullOrEmpty(accessTokenInfo.refresh_token);
                if (tokenInfoOk)
                {
                    RemoteQueryBase.AccessTokenInfo = accessTokenInfo;
                }
                return tokenInfoOk;
            }
            return false;
        }

        internal static string LastUsedCallBackUrl
        {
            get
            {
                // Falls back to DefaultCallBackUrl only when the key was never set; after
                // Disconnect it returns an empty string instead.
                return Preferences.Default.Get("LastUsedCallBackUrl", DefaultCallBackUrl);
            }
            set
            {
                Preferences.Default.Set("LastUsedCallBackUrl", value);
            }
        }
        internal static string DefaultCallBackUrl { get; set; } = "http://oauth-callback.example";
        public async Task ExecuteAsync()
        {
            var queryStringParameter = new LoginQueryParameter
            {
                code = _code,
                client_secret = _ClientSecret,
                client_id = _ClientId,
                grant_type = "authorization_code",
                redirect_uri = _callbackUrlUsed
            };

            var response = await ExecutePostAsync<LoginQueryResponse, LoginQueryParameter>(queryStringParameter, skipTmdbConfigurationCheck: true).ConfigureAwait(false);
            // An empty token throws before anything is stored, so a failed login leaves the
            // previous callback URL and token state in place.
            if (string.IsNullOrEmpty(response.access_token))
            {
                throw new AuthentException();
            }
            LastUsedCallBackUrl = _callbackUrlUsed;
            RemoteQueryBase.AccessTokenInfo = response;
            RemoteQueryBase.SaveAccesInfoToRoamingSettings(response);
        }

        public static void Disconnect()
        {
            Microsoft.Maui.Storage.Preferences.Default.Remove(RemoteQueryBase.AccessTokenCachedKey);
            RemoteQueryBase.AccessTokenInfo = null;
            LastUsedCallBackUrl = string.Empty;
        }
    }
}
