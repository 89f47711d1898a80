using Android.App;
using Android.Content;
using Android.OS;

namespace MIROVIA.Droid.UI.Views.Startup
{
    /// <summary>
    /// A service that can be used during authentication with the web browser to keep networking from being blocked
    /// https://forums.xamarin.com/discussion/62485/why-there-is-no-network-with-oauthtoken-authstate-lastauthorizationresponse-when-tap-on-2nd-time
    /// </summary>
    [Service(Exported = true, Enabled = true)]
    public class KeepAliveWhileInChromeTabService: Service
    {
        /// <summary>
        /// Binder to pass to client that use it
        /// </summary>
        static Binder _binder = new Binder();

        /// <summary>
        /// Gets the binder
        /// </summary>
        public override IBinder OnBind(Intent intent)
        {
            // Every bind returns the same static binder, shared by all clients and instances. A
            // bound client keeps the service, and so its process, alive.
            return _binder;
        }
    }
}
