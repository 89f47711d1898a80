/*
 * A single entry point for handling the rate-me prompt.
 */
namespace MIROVIA.Core.Infra
{
    public interface IRateMeManagementService
    {
        void ManageRateMe();
    }
}
