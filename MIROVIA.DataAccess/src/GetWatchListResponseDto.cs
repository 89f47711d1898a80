/*
 * One watchlist response item: the movie query reads movie and the show query reads show.
 */
using System;
using MIROVIA.DataAccess.Infra;

namespace MIROVIA.DataAccess;

internal class GetWatchListResponseDto
{
    public ItemWithTraktOnlyIds show { get; set; }
    public ItemWithTraktOnlyIds movie { get; set; }
    public DateTime? last_updated_at { get; set; }
    public DateTime? listed_at { get; set; }
}
