/*
 * Holds a user's profile: full name, user name, avatar, sharing text and a flag set of linked
 * social networks.
 */
using System;
using System.Linq;

namespace MIROVIA.Domain
{
    public class UserInfo
    {
        #region Properties

        public string FirstName
        {
            get
            {
                // A null Name returns null. Otherwise the result is the text before the first
                // space, so "first last" gives "first", and a name without spaces comes back
                // whole.
                if (this.Name == null)
                {
                    return this.Name;
                }

                return this.Name.Split(' ').FirstOrDefault();
            }
        }

        public string Name { get; set; }
        public string UserName { get; set; }
        public string ImageAvatarFull { get; set; }
        public string SharingTextWatching { get; set; }
        public UserSocialNetwork SocialNetworks { get; set; }

        #endregion Properties
    }

    /// <summary>
    /// Powers of two let several networks combine, so Facebook | Twitter is 3.
    /// </summary>
    [Flags]
    public enum UserSocialNetwork
    {
        None = 0,
        Facebook = 1,
        Twitter = 2,
        Google = 4,
        Tumblr = 8,
        Medium = 16,
        Slack = 32
    }
}
