/*
 * A single call that either starts or disables background sync.
 */
using System.Threading.Tasks;

namespace MIROVIA.Core.Infra
{
    public interface IBackgroundSyncManagementService
    {
        Task StartOrDisableAsync();
    }
}
