/*
 * Reports whether the device is currently connected to Wi-Fi.
 */
namespace MIROVIA.Core.Infra
{
    public interface INetworkService
    {
        bool IsConnectedToWifi();
    }
}
