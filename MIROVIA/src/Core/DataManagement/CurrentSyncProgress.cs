/*
 * Pairs the current synchronisation step with a progress value inside that step.
 */
namespace MIROVIA.Core.DataManagement
{
    public struct CurrentSyncProgress
    {
        public      SynchronisationService.SyncProgress CurrentStep { get; set; }
        public      int          ProgressIncurrentStep { get; set; }
    }
}
