/*
 * An entry of a user list. It reuses ShowInfo's fields and adds a list id, an item type, a rank,
 * the time it was listed and an IMDb id. New entries get a random GUID id, and ComputeId builds
 * the list-scoped "listId_showId" form. ShowId reads back the part after the last underscore, so
 * it returns the show id only when Id was set from ComputeId.
 */
using System;
using System.Linq;

using MIROVIA.Domain.Enums;

using System.Text.RegularExpressions;
using SQLite;

namespace MIROVIA.Domain
{
    public class UserListItem : ShowInfo
    {
        private static readonly Regex _SmartCompareExpression = new Regex("^(?:A |The |Le |Les )\\s*", RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        #region Fields

        private string _titleForSort;

        #endregion Fields

        #region Constructors

        public UserListItem()
        {
            this.Id = Guid.NewGuid().ToString("N");
        }

        #endregion Constructors

        #region Properties

        [Indexed]
        public string ListId { get; set; }
        [Ignore]
        public string ShowId
        {
            // A GUID id has no underscore and comes back whole. A show id that itself contains
            // underscores is cut to its last piece.
            get { return this.Id.Split('_').LastOrDefault(); }
        }

        [Ignore]
        public string TitleForSort
        {
            get
            {
                if (this._titleForSort == null)
                {
                    // The same prefix stripping as UserList.NameForSort; Title must not be null,
                    // and the result is cached.
                    this._titleForSort = _SmartCompareExpression.Replace(this.Title, string.Empty);
                }

                return this._titleForSort;
            }
        }

        public UserListItemType UserListItemType { get; set; }

        public int Rank { get; set; }

        public DateTime? ListedAt { get; set; }

        public string ImdbId { get; set; }

        #endregion Properties

        #region Methods

        public static string ComputeId(string listId, string showId)
        {
            // List "5" and show "77" give "5_77".
            return $"{listId}_{showId}";
        }

        #endregion Methods
    }
}
