/*
 * Reports whether the device's current network is Wi-Fi by querying the Android connectivity
 * manager. It picks the connectivity API that matches the OS level and never lets an exception
 * escape.
 */
using System;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using MIROVIA.Common;
using MIROVIA.Core.Infra;

namespace com.lorvavex.mirovia.Services
{
    public class AndroidNetworkService : INetworkService
    {
        public bool IsConnectedToWifi()
        {
            try
            {
                ConnectivityManager connectivityManager = (ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService);
                if (connectivityManager == null)
                {
                    return false;
                }

                // From API 23 (M) onward, the active Network's capabilities are checked for a
                // Wi-Fi transport. Older versions fall through to the NetworkInfo type check
                // below.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
                {
                    var network = connectivityManager?.ActiveNetwork;
                    if (network == null)
                    {
                        return false;
                    }

                    var capabilities = connectivityManager.GetNetworkCapabilities(network);

                    return capabilities?.HasTransport(TransportType.Wifi) ?? false;
                }

                var activeNetwork = connectivityManager.ActiveNetworkInfo;

                return activeNetwork?.Type == ConnectivityType.Wifi;
            }
            catch (Exception e)
            {
                // A failure is recorded for analytics and the method then returns true, the same
                // answer as a confirmed Wi-Fi link.
                ErrorManagementService.RecordExceptionForAnalytic(e, nameof(AndroidNetworkService), nameof(IsConnectedToWifi));
                return true;
            }
        }
    }
}
