/*
 * Builds the body for commenting on a movie: the text, a spoiler flag and an optional id object
 * serialized under "movie". Only the public constructors are reachable from outside, and both of
 * them set the text and the flag.
 */
using Newtonsoft.Json;

namespace MIROVIA.DataAccess.Comments
{
    class CommentMovieParameterDto
    {
        /// <summary>
        /// A null or empty id leaves the id object null.
        /// </summary>
        CommentMovieParameterDto(string showId)
        {
            if (!string.IsNullOrEmpty(showId))
            {
                show = new MediaItemToCheckinParameterDto()
                {
                    Ids = new TraktOnlyIdsObjectDto
                    {
                        trakt = showId
                    }
                };
            }
        }

        public CommentMovieParameterDto(string showId, string comment, bool isSpoiler) : this(showId)
        {
            this.comment = comment;
            spoiler = isSpoiler;
        }

        /// <summary>
        /// Passing null means no id object is created.
        /// </summary>
        public CommentMovieParameterDto(string comment, bool isSpoiler) : this(null)
        {
            this.comment = comment;
            spoiler = isSpoiler;
        }

        public bool spoiler { get; set; }

        public string comment { get; set; }

        [JsonProperty("movie")]
        public MediaItemToCheckinParameterDto show { get; set; }
    }
}
