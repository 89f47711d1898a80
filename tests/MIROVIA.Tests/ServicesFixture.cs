using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.Login;
using MIROVIA.Services;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MIROVIA.Tests
{
    /// <summary>
    /// stubs/Services on a free 127.0.0.1 port, and the app's values set as the app sets them at start:
    /// a fresh cache folder and settings file, and the network pointed at the services.
    /// </summary>
    public sealed class ServicesFixture : IAsyncLifetime
    {
        public const string CallbackUrl = "http://127.0.0.1/oauth-callback";
        private static readonly string _folder = Path.Combine(Path.GetTempPath(), "mirovia-tests-" + Guid.NewGuid().ToString("N"));

        public WebApplication Services { get; private set; }
        public string Address { get; private set; }
        public ServiceState State => ServicesApp.State(Services);

        public async Task InitializeAsync()
        {
            Directory.CreateDirectory(_folder);
            Environment.SetEnvironmentVariable("MIROVIA_SETTINGS_DIR", _folder);
            // The app keeps its cache under the user's folders: this run's own, so runs side by side don't share it.
            Environment.SetEnvironmentVariable("HOME", _folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(_folder, "data"));
            Services = await ServicesApp.StartAsync(extraArgs: "--quiet");
            Address = ServicesApp.Address(Services);
            // The cache folder is the one the app's own start gives (LocalApplicationData).
            var cache = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            StandardQueryBase.SetAppValues(cache, () => new ServicesNetwork(Address), 10, "test-client-id", "test-client-secret", CallbackUrl);
            PlatformDouble.RegisterAll();
        }

        public Task DisposeAsync() => Services.StopAsync();

        /// <summary>The user's part of the sign-in: the authorize page grants a code and sends the browser back to the callback.</summary>
        public async Task<string> AuthorizeAsync()
        {
            using var browser = new HttpClient(new ServicesNetwork(Address) { InnerHandler = new HttpClientHandler { AllowAutoRedirect = false } });
            var response = await browser.GetAsync($"https://trakt.tv/oauth/authorize?response_type=code&client_id=test-client-id&redirect_uri={Uri.EscapeDataString(CallbackUrl)}");
            var query = System.Web.HttpUtility.ParseQueryString(response.Headers.Location.Query);
            return query["code"];
        }

        public async Task SignInAsync() => await new LoginQuery(await AuthorizeAsync(), CallbackUrl).ExecuteAsync();

        /// <summary>Episodes marked seen on trakt from another device.</summary>
        public Task WatchedElsewhereAsync(params string[] episodeIds) =>
            ElsewhereAsync("history", "{\"episodes\":[" + string.Join(",", episodeIds.Select(id => "{\"ids\":{\"trakt\":" + id + "}}")) + "]}");

        /// <summary>On another device, the show's plays removed from trakt, then only these episodes watched: the show's progress whatever earlier tests did.</summary>
        public async Task OnlyWatchedElsewhereAsync(string showId, params string[] episodeIds)
        {
            await ElsewhereAsync("history/remove", "{\"shows\":[{\"ids\":{\"trakt\":" + showId + "}}]}");
            await WatchedElsewhereAsync(episodeIds);
        }

        /// <summary>Items put on trakt from another device: POST sync/PATH with the user's token.</summary>
        public async Task ElsewhereAsync(string path, string body)
        {
            using var otherDevice = new HttpClient();
            using var request = new HttpRequestMessage(HttpMethod.Post, Address + "/api.trakt.tv/sync/" + path);
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", RemoteQueryBase.AccessTokenInfo.access_token);
            request.Content = new StringContent(body, System.Text.Encoding.UTF8, "application/json");
            (await otherDevice.SendAsync(request)).EnsureSuccessStatusCode();
        }

        /// <summary>Lets the running synchronisation (or a new one) end, as the user waits for it; one that never ends fails the test.</summary>
        public static void Synchronised(MIROVIA.Device.Phone phone)
        {
            var sync = MIROVIA.Core.DataManagement.SynchronisationService.StartAsync();
            var deadline = DateTime.UtcNow.AddSeconds(60);
            while (!sync.IsCompleted && DateTime.UtcNow < deadline)
                phone.Settle();
            Assert.True(sync.IsCompleted, "the synchronisation did not end");
            phone.Settle();
        }

        /// <summary>Polls until the condition holds, as a screen waits for its view model to load; the app's main thread runs meanwhile.</summary>
        public static async Task WaitForAsync(Func<bool> condition)
        {
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (DateTime.UtcNow < deadline && !condition())
            {
                await Task.Delay(50);
                var callersContext = SynchronizationContext.Current;
                Android.OS.MainThread.Install();
                SynchronizationContext.SetSynchronizationContext(callersContext);
                Android.OS.MainThread.RunPending();
            }
            Assert.True(condition());
        }

        /// <summary>WaitForAsync with the phone settled before each look, as the user waits on the screen.</summary>
        public static Task SettleUntilAsync(MIROVIA.Device.Phone phone, Func<bool> condition) =>
            WaitForAsync(() =>
            {
                phone.Settle();
                return condition();
            });

        /// <summary>Sends https://HOST/PATH to the services as ADDRESS/HOST/PATH.</summary>
        private sealed class ServicesNetwork : DelegatingHandler
        {
            private readonly string _address;

            public ServicesNetwork(string address) : base(new HttpClientHandler())
            {
                _address = address;
            }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                request.RequestUri = new Uri(_address + "/" + request.RequestUri.Host + request.RequestUri.PathAndQuery);
                return base.SendAsync(request, cancellationToken);
            }
        }
    }

    [CollectionDefinition("services")]
    public class ServicesCollection : ICollectionFixture<ServicesFixture>
    {
    }
}
