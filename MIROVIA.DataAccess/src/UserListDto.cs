using System;
using Newtonsoft.Json;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
    class UserListDto
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Privacy { get; set; }

        [JsonProperty(PropertyName = "sort_by")]
        public string SortBy { get; set; }

        [JsonProperty(PropertyName="sort_how")]
        public string SortHow { get; set; }

        public DateTime? created_at { get; set; }
        public DateTime? updated_at { get; set; }

        [JsonProperty("item_count")]
        public int? ItemCount { get; set; }

        public Ids ids { get; set; }
        public User user { get; set; }

        public override string ToString()
        {
            return Name + " " + ids.trakt + " " + ItemCount + " items";
        }

        public UserList ToDomain(bool isLikedList = false, int itemIndex = -1)
        {
            // For an own list the rank is the numeric trakt id, e.g. "42" gives 42. A non-numeric
            // id such as "abc" makes TryParse set rank to 0, so it is reset to itemIndex.
            int rank = itemIndex;
            if (!isLikedList && !int.TryParse(ids.trakt, out rank))
            {
                rank = itemIndex;
            }

            var userList = new UserList
            {
                Name = Name,
                Description = Description, 
                Privacy = Privacy,
                SortBy = SortBy,
                SortHow = SortHow,
                ItemCount = ItemCount
            };
            userList.Id = ids.trakt;
            userList.IsLikedList = isLikedList;
            // Own lists are attributed to "me", while liked lists take the owner's username, or
            // null when user is missing.
            userList.UserName = isLikedList ? user?.username : "me";
            // Liked lists always rank by their position itemIndex, which defaults to -1.
            userList.Rank = isLikedList ? itemIndex : rank;
            userList.UpdatedAd = updated_at;
            userList.CreatedAd = created_at;
            return userList;
        }
    }
}
