/*
 * Stores a friend in SQLite, keyed by username, with an optional name and an avatar image.
 */
using SQLite;

namespace MIROVIA.Domain
{
    public class Friend
    {
        [PrimaryKey]
        public string Username { get; set; }

        public string Name { get; set; }

        [Ignore]
        public string DisplayName
        {
            get
            {
                // Falls back to the username when Name is null or empty.
                if (!string.IsNullOrEmpty(Name))
                {
                    return Name;
                }
                return Username;
            }
        }

        public string AvatarImage { get; set; }
    }
}
