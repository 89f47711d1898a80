/*
 * JSON shape of a hidden-item entry, converted into a HiddenItem with ToHiddenItem. The show and
 * season ids are copied across, and each conversion gets a new random Id.
 */
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
    public class GetHiddenItemResponse
    {
        public string type { get; set; }
        public ItemWithIds show { get; set; }
        public ItemWithIds season { get; set; }

        /// <summary>
        /// The parameter supplies Origin, stored as a byte, while Type is copied from this
        /// response's own type string.
        /// </summary>
        public HiddenItem ToHiddenItem(HiddenItemType type)
        {
            var item = new HiddenItem
            {
                Origin = (byte)type,
                Type = this.type
            };
            if (this.show != null)
            {
                // A show entry sets both ShowId and TraktId to the show's trakt id.
                item.ShowId = item.TraktId = this.show?.ids?.trakt;
            }
            if (this.season != null)
            {
                // A season overrides TraktId with the season's trakt id and sets IsSeason; ShowId
                // keeps the show's value.
                item.TraktId = this.season.ids.trakt;
                item.IsSeason = true;
            }
            // A new Id on every call, so converting the same response twice gives two different
            // Ids.
            item.Id = System.Guid.NewGuid().ToString("N");
            return item;
        }
    }
}
