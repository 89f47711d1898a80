using System.Collections.Generic;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Checkin;

namespace MIROVIA.Core.ViewModels.Checkin
{
    /// <summary>
    /// What the check-in popup reads and calls, for an episode or a movie.
    /// </summary>
    public interface ICheckinViewModel
    {
        bool IsAlreadyWatchingSomething { get; }
        CheckinEpisodeResponse CurrentChecking { get; }
        string TextToShare { get; set; }
        List<AvailableSocialNetwork> AvailableSocialNetworks { get; }
        Task WaitInitEndAsync();
        Task<bool> TryCheckinAsync();
        Task TryCancelCheckinAsync();
    }
}
