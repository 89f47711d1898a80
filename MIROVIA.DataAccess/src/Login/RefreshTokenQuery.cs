using System;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;

namespace MIROVIA.DataAccess.Login
{
    public class RefreshTokenQuery : RemoteQueryBase
    {
        public class RefreshTokenQueryParameter
        {
            public string refresh_token { get; set; }
            public string client_id { get; set; }
            public string client_secret { get; set; }
            public string grant_type { get; set; }
            public string redirect_uri { get; set; }
        }
        protected override string UriSuffix
        {
            get
            {
                return "oauth/token";
            }
        }
        private static readonly object _Locker = new object();
        private static TaskCompletionSource<bool> _refreshTokenQueryTcs;
        /// <summary>
        /// Without a forced refresh, callers get an already completed task at once; otherwise they
        /// get the task of the refresh in progress, or a completed one if none is running.
        /// </summary>
        internal static Task GetRefreshTokenPendingTaskAsync(bool forceRefreshScenario)
        {
            if (!forceRefreshScenario)
            {
                return TaskFromResulTrueCache;
            }
            lock (_Locker)
            {
                return _refreshTokenQueryTcs?.Task ?? TaskFromResulTrueCache;
            }
        }
        public async Task ExecuteAsync()
        {
            lock (_Locker)
            {
                // A second concurrent call returns immediately without waiting; callers that need
                // the new token must await GetRefreshTokenPendingTaskAsync.
                if (_refreshTokenQueryTcs != null)
                {
                    return;
                }
                _refreshTokenQueryTcs = new TaskCompletionSource<bool>();
            }
            try
            {
                // created_at is read as Unix seconds added to the 1970 epoch. For example, with
                // expires_in 7776000 (90 days), a token created 60 days ago has 30 days left and
                // the call returns early; at 75 days, 15 remain and the refresh proceeds.
                var createdDate = DateTime.ParseExact("01/01/1970",
                                                        "dd/MM/yyyy",
                                                        System.Globalization.CultureInfo.InvariantCulture)
                                                        .AddSeconds(AccessTokenInfo.created_at);
                if ((createdDate.AddSeconds(AccessTokenInfo.expires_in) - DateTime.UtcNow) > TimeSpan.FromDays(20))
                {
                    // Returning here still runs the finally block, which completes and clears the
                    // pending task.
                    return;
                }
                var callbackUri = LoginQuery.LastUsedCallBackUrl;
                // LastUsedCallBackUrl is empty after Disconnect, so the default URL is used in
                // that case.
                if (string.IsNullOrEmpty(callbackUri))
                {
                    callbackUri = LoginQuery.DefaultCallBackUrl;
                }
                var queryStringParameter = new RefreshTokenQueryParameter
                {
                    refresh_token = AccessTokenInfo.refresh_token,
                    client_secret = _ClientSecret,
                    client_id = _ClientId,
                    grant_type = "refresh_token",
                    redirect_uri = callbackUri
                };

                var response = await ExecutePostAsync<LoginQueryResponse, RefreshTokenQueryParameter>(queryStringParameter, skipTmdbConfigurationCheck: true).ConfigureAwait(false);
                if (string.IsNullOrEmpty(response.access_token))
                {
                    throw new AuthentException();
                }
                LoginQuery.LastUsedCallBackUrl = callbackUri;
                RemoteQueryBase.AccessTokenInfo = response;
                RemoteQueryBase.SaveAccesInfoToRoamingSettings(response);
            }
            catch
            {
                // Waiters are released with true even when the refresh fails, so they resume
                // rather than fault. Clearing the field here leaves the finally block nothing to
                // do, and the original exception is rethrown.
                lock (_Locker)
                {
                    _refreshTokenQueryTcs?.TrySetResult(true);
                    _refreshTokenQueryTcs = null;
                }
                throw;
            }
            finally
            {
                lock (_Locker)
                {
                    _refreshTokenQueryTcs?.TrySetResult(true);
                    _refreshTokenQueryTcs = null;
                }
            }
        }
    }
}
