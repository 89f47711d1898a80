/*
 * Describes a user list, with its privacy, sort settings, item count and rank. Two reserved ids
 * mark the watchlist and personal-recommendation lists, tested by IsWatchlist and
 * IsPersonalRecommendations. NameForSort and IdAsLong are computed on first read and cached, so
 * later changes to Name or Id are not reflected.
 */
using System;

using System.Text.RegularExpressions;

using SQLite;

namespace MIROVIA.Domain
{
    public class UserList : ModelBaseWithId
    {
        public const string FAKE_WATCHLIST_ID = "FAKE_WATCHLIST_ID";
        public const string FAKE_RECOMMENDATIONS_ID = "FAKE_RECOMMENDATIONS_ID";
        /// <summary>
        /// Matches a leading "A ", "The ", "Le " or "Les " in any case, plus any spaces after it,
        /// so "The  Best Shows" sorts as "Best Shows". "An " is not matched.
        /// </summary>
        private static readonly Regex _SmartCompareExpression = new Regex("^(?:A |The |Le |Les )\\s*", RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        #region Fields

        private string _nameForSort;
        private long? _idAsLong;

        #endregion Fields

        #region Properties

        public string Name { get; set; }
        [Ignore]
        public string NameForSort
        {
            get
            {
                if (this._nameForSort == null)
                {
                    // Name must not be null here, because Regex.Replace throws on null input.
                    this._nameForSort = _SmartCompareExpression.Replace(this.Name, string.Empty);
                }

                return this._nameForSort;
            }
        }

        [Ignore]
        public bool IsWatchlist
        {
            get { return this.Id == FAKE_WATCHLIST_ID; }
        }

        [Ignore]
        public bool IsPersonalRecommendations
        {
            get { return this.Id == FAKE_RECOMMENDATIONS_ID; }
        }

        public bool IsLikedList { get; set; }
        public string Description { get; set; }
        public string Privacy { get; set; }

        public string SortBy { get; set; }
        public string SortHow { get; set; }

        /// <summary>
        ///     Return the number of items in the list.
        /// </summary>
        public int? ItemCount { get; set; }

        public string UserName { get; set; }

        [Ignore]
        public long IdAsLong
        {
            get
            {
                if (!this._idAsLong.HasValue)
                {
                    // Non-numeric ids, including both reserved ids, parse to 0, and that 0 is
                    // cached.
                    this._idAsLong = long.TryParse(this.Id, out long result) ? result : 0;
                }

                return this._idAsLong ?? 0;
            }
        }


        public int Rank { get; set; }

        public DateTime? UpdatedAd { get; set; }
        public DateTime? CreatedAd { get; set; }

        #endregion Properties

        #region Methods

        public override string ToString()
        {
            return this.Name + " " + this.Id + " " + this.ItemCount + " items";
        }

        #endregion Methods
    }
}
