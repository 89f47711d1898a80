/*
 * Defines the Newtonsoft JSON shapes of the user settings response. ToUserInfo flattens them into
 * a domain UserInfo, copying name, avatar and sharing text and merging the connection booleans
 * into one flag value. Lower-case property names map straight onto the JSON keys, and the
 * attributes rename the snake_case ones.
 */
using Newtonsoft.Json;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
    class GetUserInfoResponse
    {
        public UserWithImages User { get; set; }
        public Account Account { get; set; }
        public Connections Connections { get; set; }
        [JsonProperty("sharing_text")]
        public Sharing_Text SharingText { get; set; }

        public UserInfo ToUserInfo()
        {
            var res = new UserInfo();

            // With no User block, UserName, Name and the avatar stay at their UserInfo defaults.
            if (User != null)
            {
                // The avatar is copied only when images, avatar and full are all present, so a
                // partial images object throws nothing.
                if (User.images?.avatar?.full != null)
                {
                    res.ImageAvatarFull = User.images.avatar.full;
                }
                res.UserName = User.username;
                res.Name = User.name;
            }

            res.SharingTextWatching = SharingText?.watching;

            if (Connections != null)
            {
                // Each connected network adds its flag with bitwise OR. For example, facebook
                // true, twitter false and google null give just Facebook.
                var social = UserSocialNetwork.None;
                // A missing (null) connection flag counts as not connected.
                if (Connections.facebook ?? false)
                {
                    social |= UserSocialNetwork.Facebook;
                }

                if (Connections.google ?? false)
                {
                    social |= UserSocialNetwork.Google;
                }

                if (Connections.medium ?? false)
                {
                    social |= UserSocialNetwork.Medium;
                }

                if (Connections.slack ?? false)
                {
                    social |= UserSocialNetwork.Slack;
                }

                if (Connections.twitter ?? false)
                {
                    social |= UserSocialNetwork.Twitter;
                }

                if (Connections.tumblr ?? false)
                {
                    social |= UserSocialNetwork.Tumblr;
                }

                // SocialNetworks is assigned only when a Connections block came back; otherwise it
                // keeps its default.
                res.SocialNetworks = social;
            }

            return res;
        }
    }

    public class UserWithImages : User
    {
        public Images images { get; set; }

        /// <summary>
        /// Same null-safe chain as ToUserInfo, giving null when any level is missing.
        /// </summary>
        public string Avatar => images?.avatar?.full;
    }

    public class User
    {
        public string username { get; set; }
        public string name { get; set; }

        public string DisplayableName
        {
            get
            {
                // The full name wins over the username, and the fixed text is used only when both
                // are null or empty.
                if (!string.IsNullOrEmpty(name)) return name;
                if (!string.IsNullOrEmpty(username)) return username;
                return "Mister X";
            }
        }
    }

    public class Images
    {
        public Avatar avatar { get; set; }
    }

    public class Avatar
    {
        public string full { get; set; }
    }

    class Account
    {
        public string cover_image { get; set; }
    }

    class Connections
    {
        public bool? facebook { get; set; }
        public bool? twitter { get; set; }
        public bool? google { get; set; }
        public bool? tumblr { get; set; }
        public bool? medium { get; set; }
        public bool? slack { get; set; }
    }

    class Sharing_Text
    {
        public string watching { get; set; }
    }
}
