/*
 * Builds the body for commenting on an episode: the comment text, a spoiler flag and the episode
 * id. The id is serialized under "episode" even though the property is named show.
 */
using Newtonsoft.Json;

namespace MIROVIA.DataAccess.Comments
{
    class CommentAnEpisodeParameter
    {
        /// <summary>
        /// Leaves the comment null, spoiler false and no id object.
        /// </summary>
        public CommentAnEpisodeParameter()
        {
        }

        /// <summary>
        /// A null or empty id leaves show null, so no id object is created.
        /// </summary>
        CommentAnEpisodeParameter(string episodeId)
        {
            if (!string.IsNullOrEmpty(episodeId))
            {
                show = new MediaItemToCheckinParameterDto()
                {
                    Ids = new TraktOnlyIdsObjectDto
                    {
                        trakt = episodeId
                    }
                };
            }
        }

        public CommentAnEpisodeParameter(string episodeId, string comment, bool isSpoiler) : this(episodeId)
        {
            this.comment = comment;
            spoiler = isSpoiler;
        }

        public bool spoiler { get; set; }

        public string comment { get; set; }

        [JsonProperty("episode")]
        public MediaItemToCheckinParameterDto show { get; set; }
    }
}
