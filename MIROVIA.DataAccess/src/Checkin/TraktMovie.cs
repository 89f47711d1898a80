/*
 * Holds movie data as deserialized, and converts it into a UserListItem for a given list and rank.
 */
using System;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;

namespace MIROVIA.DataAccess.Checkin
{
    public class TraktMovie
    {
        /// <summary>
        /// Name of the movie
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// The year the movie was released
        /// </summary>
        public int? year { get; set; }

        public DateTime? listed_at { get; set; }

        public Ids ids { get; set; }

        public string overview { get; set; }

        public string status { get; set; }

        /// <summary>
        /// 0-10 users rating
        /// </summary>
        public float? rating { get; set; }

        public int? runtime { get; set; }

        public int? votes { get; set; }

        /// <summary>
        /// The ids object must be non-null because its trakt, slug, imdb, tvdb and tmdb values are
        /// read directly. The Id comes from UserListItem.ComputeId applied to the list id and the
        /// trakt id. A missing runtime becomes 0, while Year and ListedAt stay nullable. For
        /// example, runtime null and rank 3 give Runtime 0 and Rank 3.
        /// </summary>
        public UserListItem ToUserListItem(string itemListId, int rank)
        {
            return new UserListItem
            {
                Id = UserListItem.ComputeId(itemListId, ids.trakt),
                Title = title,
                Rank = rank,
                Runtime = runtime ?? 0,
                SlugId = ids.slug,
                UserListItemType = UserListItemType.Movie,
                ListId = itemListId,
                ImdbId = ids.imdb,
                TvdbId = ids.tvdb,
                TmdbId = ids.tmdb,
                ListedAt = listed_at,
                Year = year,
                Status = status
            };
        }
    }
}
