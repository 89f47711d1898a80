/*
 * Flag set for a media item's status. Powers of two let Watched, Collected and Watchlist combine
 * in one value, and None is zero.
 */
using System;

namespace MIROVIA.Domain.Enums
{
    [Flags]
    public enum MediaItemStatus
    {
        None = 0,
        Watched = 1,
        Collected = 2,
        Watchlist = 4,
    }
}
