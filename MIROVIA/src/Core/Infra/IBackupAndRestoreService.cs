/*
 * Exports the database or settings. Restoring settings is a two-step process: start it, then
 * complete it with a file path.
 */
using System.Threading.Tasks;

namespace MIROVIA.Core.Infra
{
    public interface IBackupAndRestoreService
    {
        Task ExportDatabaseAsync();
        Task ExportSettingsAsync();
        void StartRestoreSettingsProcess();
        Task CompleteRestoreSettingsProcessAsync(string absolutePathToFile);
    }
}
