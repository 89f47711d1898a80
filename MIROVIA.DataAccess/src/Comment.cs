/*
 * Comment as deserialized from JSON by Newtonsoft and mapped for SQLite. It also carries
 * client-only fields that the list queries fill in after download.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace MIROVIA.DataAccess
{
    public class Comment
    {
        public string Id { get; set; }

        /// <summary>
        /// Parsed from Id on first read and then cached; a null or non-numeric Id gives 0. Changing
        /// Id after the first read does not update this value. The SQLite Ignore keeps it out of
        /// the table.
        /// </summary>
        [Ignore]
        public long IdAsLong
        {
            get
            {
                if (!_idAsLong.HasValue)
                {
                    _idAsLong = long.TryParse(Id, out var result) ? result : 0;
                }

                return _idAsLong.GetValueOrDefault();
            }
        }

        private long? _idAsLong;

        [JsonProperty(PropertyName = "comment")]
        public string Text { get; set; }
        public bool Spoiler { get; set; }
        public bool Review { get; set; }
        [JsonProperty(PropertyName = "created_at")]
        public DateTime CreatedAt { get; set; }
        public int Replies { get; set; }
        public int Likes { get; set; }
        public UserWithImages User { get; set; }

        /// <summary>
        /// Not in the JSON; the get queries set it to the comment's position, counted down from the
        /// total.
        /// </summary>
        [JsonIgnore]
        public int Index { get; set; }
        [JsonIgnore]
        public string CreatedAtLabel { get; set; }
    }
}
