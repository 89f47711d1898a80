/*
 * Watchlist add/remove request body; the toggle query fills just one array.
 */
using MIROVIA.DataAccess.Infra;

namespace MIROVIA.DataAccess;

internal class ManageWatchlistInfoParameterDto
{
    public ItemWithIds[] shows { get; set; }
    public ItemWithIds[] movies { get; set; }
}
