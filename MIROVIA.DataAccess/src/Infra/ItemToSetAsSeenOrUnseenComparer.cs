/*
 * Compares seen or unseen change requests by value across all seven fields, so identical requests
 * collapse to one in hash sets or Distinct.
 */
using System.Collections.Generic;

using MIROVIA.Domain;

namespace MIROVIA.DataAccess.Infra
{
    public class ItemToSetAsSeenOrUnseenComparer : IEqualityComparer<ItemToSetAsSeenOrUnseen>
    {
        public bool Equals(ItemToSetAsSeenOrUnseen c, ItemToSetAsSeenOrUnseen e)
        {
            // Two nulls count as equal; a null and a non-null never do.
            if (c == null)
            {
                return e == null;
            }
            if (e == null)
            {
                return false;
            }
            return (c.IsSeen == e.IsSeen &&
                c.ShowId == e.ShowId &&
                c.SeasonNumber == e.SeasonNumber &&
                c.EpisodeNumber == e.EpisodeNumber &&
                c.EpisodeId == e.EpisodeId &&
                c.When == e.When &&
                c.MovieId == e.MovieId);
        }

        public int GetHashCode(ItemToSetAsSeenOrUnseen c)
        {
            // Joins the same seven fields that Equals checks into one string and hashes it, so
            // equal items always give equal hashes; a null field adds empty text.
            return $"{c.IsSeen}{c.ShowId}{c.SeasonNumber}{c.EpisodeNumber}{c.EpisodeId}{c.When}{c.MovieId}".GetHashCode();
        }

        public static readonly ItemToSetAsSeenOrUnseenComparer Instance = new ItemToSetAsSeenOrUnseenComparer();
    }
}
