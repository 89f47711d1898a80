using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace MIROVIA.DataAccess.Infra
{
    /// <summary>Base of the TMDB queries: the API address and key, and the handler that spaces out their calls.</summary>
    public abstract class TmdbQueryBase : HttpQueryBase
    {
        public const string TmdbBaseApiUrl = "https://api.themoviedb.org/3/";
        public static string TmDbApiKey { get; set; } = "YOUR_TMDB_API_KEY";

        /// <summary>A new handler on the app's network each time; all of them share one limit of calls in flight.</summary>
        protected static HttpMessageHandler TmdbThrottleRequestFilter
            => new TmdbThrottleHandler(RemoteQueryBase.CreateHttpMessageHandler());

        private sealed class TmdbThrottleHandler : DelegatingHandler
        {
            private static readonly SemaphoreSlim _callsInFlight = new SemaphoreSlim(4, 4);

            public TmdbThrottleHandler(HttpMessageHandler innerHandler) : base(innerHandler)
            {
            }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                await _callsInFlight.WaitAsync(cancellationToken).ConfigureAwait(false);
                try
                {
                    return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
                }
                finally
                {
                    _callsInFlight.Release();
                }
            }
        }
    }
}
