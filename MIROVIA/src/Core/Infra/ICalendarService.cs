/*
 * Fills or disables calendar entries through two asynchronous calls.
 */
using System.Threading.Tasks;

namespace MIROVIA.Core.Infra
{
    public interface ICalendarService
    {
        Task FillAsync();
        Task DisableAsync();
    }
}
