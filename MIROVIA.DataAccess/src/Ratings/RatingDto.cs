/*
 * Maps one remote rating entry to a Rating, taking the element id from whichever nested item the
 * type names.
 */
using System;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess.Ratings
{
    public class RatingDto
    {
        public DateTime rated_at { get; set; }
        public int rating { get; set; }
        public string type { get; set; }
        public Infra.ItemWithIds episode { get; set; }
        public Infra.ItemWithIds season { get; set; }
        public Infra.ItemWithIds show { get; set; }
        public Infra.ItemWithIds movie { get; set; }

        internal static Rating Map(RatingDto dto)
        {
            string elementId;
            // The type chooses the nested item: type "season" with season.ids.trakt "42" gives a
            // Rating for target "42", and the other nested items are ignored.
            switch (dto.type)
            {
                case "episode":
                    elementId = dto.episode?.ids?.trakt;
                    break;
                case "season":
                    elementId = dto.season?.ids?.trakt;
                    break;
                case "show":
                    elementId = dto.show?.ids?.trakt;
                    break;
                case "movie":
                    elementId = dto.movie?.ids?.trakt;
                    break;
                default:
                    elementId = null;
                    break;
            }

            // An unknown type or a missing or empty id yields null, which GetRatingsQuery filters
            // out.
            if (!string.IsNullOrEmpty(elementId))
                return new Rating(dto.rating, dto.rated_at, dto.type, elementId);

            return null;
        }
    }
}
