/*
 * Stores a hidden show or season in SQLite by Id, along with its Type, TraktId, an Origin byte, a
 * season flag and the owning show id.
 */
using SQLite;

namespace MIROVIA.Domain
{
    public class HiddenItem
    {
        [PrimaryKey]
        public string Id { get; set; }

        public string Type { get; set; }
        public string TraktId { get; set; }
        public byte Origin { get; set; }
        public bool IsSeason { get; set; }

        public string ShowId { get; set; }
    }
}
