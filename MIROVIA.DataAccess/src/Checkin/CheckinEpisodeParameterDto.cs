/*
 * Builds the JSON body for a check-in request. The first constructor places the given id under the
 * "movie" key for movies and under the "episode" key for every other media type, leaving the other
 * key null. The second constructor chains to the first and then adds the message and one sharing
 * flag per social network found in the supplied array. The nested DTOs only wrap values, so the
 * shape of the serialized request comes from the JsonProperty names here.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;

namespace MIROVIA.DataAccess.Checkin
{
    class CheckinEpisodeParameterDto
    {
        public CheckinEpisodeParameterDto(string episodeId, MediaItemType mediaItemType)
        {
            // A movie is sent as a movie; a show or an episode (the episode check-in) as an episode.
            if (mediaItemType != MediaItemType.Movie)
            {
                Episode = new MediaItemToCheckinParameter()
                {
                    Ids = new TraktOnlyIdsObjectDto()
                    {
                        trakt = episodeId
                    }
                };
            }
            else
            {
                Movie = new MediaItemToCheckinParameter()
                {
                    Ids = new TraktOnlyIdsObjectDto()
                    {
                        trakt = episodeId
                    }
                };
            }
        }

        /// <summary>
        /// Chaining to the first constructor sets the id object before the sharing data is added.
        /// The array must not be null because Contains is called on it. An empty array still
        /// creates a non-null sharing object with every flag false, and duplicates in the array
        /// have no extra effect. For example, [Twitter, Slack] sets twitter and slack to true and
        /// leaves the other four flags false.
        /// </summary>
        public CheckinEpisodeParameterDto(string episodeId, string messageToShare, UserSocialNetwork[] socialNetworksToShare, MediaItemType mediaItemType)
            : this(episodeId, mediaItemType)
        {
            message = messageToShare;
            sharing = new SharingDto();
            if (socialNetworksToShare.Contains(UserSocialNetwork.Facebook))
                sharing.facebook = true;
            if (socialNetworksToShare.Contains(UserSocialNetwork.Twitter))
                sharing.twitter = true;
            if (socialNetworksToShare.Contains(UserSocialNetwork.Google))
                sharing.google = true;
            if (socialNetworksToShare.Contains(UserSocialNetwork.Medium))
                sharing.medium = true;
            if (socialNetworksToShare.Contains(UserSocialNetwork.Slack))
                sharing.slack = true;
            if (socialNetworksToShare.Contains(UserSocialNetwork.Tumblr))
                sharing.tumblr = true;
        }

        public string message { get; set; }

        public SharingDto sharing { get; set; }

        [JsonProperty("movie")]
        public MediaItemToCheckinParameter Movie { get; set; }

        [JsonProperty("episode")]
        public MediaItemToCheckinParameter Episode { get; set; }
    }

    /// <summary>
    /// Holds one boolean per network. Every flag defaults to false, and the check-in constructor
    /// only ever sets flags to true.
    /// </summary>
    public class SharingDto
    {
        public bool facebook { get; set; }
        public bool twitter { get; set; }
        public bool tumblr { get; set; }
        public bool google { get; set; }
        public bool slack { get; set; }
        public bool medium { get; set; }
    }

    /// <summary>
    /// Wraps the trakt-only id object, which is serialized under "ids".
    /// </summary>
    class MediaItemToCheckinParameter
    {
        [JsonProperty("ids")]
        public TraktOnlyIdsObjectDto Ids { get; set; }
    }
}
