// Stand-in for Xamarin.Android.Net: AndroidMessageHandler is the device's network; with MIROVIA_SERVICES_URL set, https://HOST/PATH?Q goes to MIROVIA_SERVICES_URL/HOST/PATH?Q.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Android.Net
{
    /// <summary>
    /// An HttpClientHandler that, when the environment variable MIROVIA_SERVICES_URL is set (for
    /// example http://127.0.0.1:5080), sends every request for another host to that address, with
    /// the original host as the first path segment.
    /// </summary>
    public partial class AndroidMessageHandler : HttpClientHandler
    {
        public const string ServicesUrlVariable = "MIROVIA_SERVICES_URL";

        public AndroidMessageHandler()
        {
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Redirect(request);
            return base.SendAsync(request, cancellationToken);
        }

        protected override HttpResponseMessage Send(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Redirect(request);
            return base.Send(request, cancellationToken);
        }

        static void Redirect(HttpRequestMessage request)
        {
            var services = Environment.GetEnvironmentVariable(ServicesUrlVariable);
            var uri = request.RequestUri;
            if (string.IsNullOrEmpty(services) || uri == null || !uri.IsAbsoluteUri)
            {
                return;
            }
            var target = new Uri(services, UriKind.Absolute);
            if (uri.Host == target.Host && uri.Port == target.Port)
            {
                return;
            }
            request.RequestUri = new Uri(services.TrimEnd('/') + "/" + uri.Host + uri.PathAndQuery, UriKind.Absolute);
        }
    }
}
