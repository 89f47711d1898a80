/*
 * Holds a show's details as a record derived from ModelBaseWithAllId and builds display values
 * from the raw fields: an embeddable trailer URL, rating percentages and two-decimal strings, a
 * genre array, a parsed airtime and a numeric id. The genre array, local airtime and numeric id
 * are computed on first read and cached in private fields, so later changes to Genres, Airtime or
 * Id do not refresh them. Members marked Ignore are left out of the SQLite table.
 */
using System;

using SQLite;

using System.Linq;

namespace MIROVIA.Domain
{
    public class ShowInfo : ModelBaseWithAllId
    {
        #region Fields

        /// <summary>
        /// Returned by TrailerToEmbed when Trailer is null, and compared against in IsTrailerEmpty.
        /// </summary>
        private const string FallbackTrailerUrl = "http://google.com";

        /// <summary>
        /// Cache for GenresEnumerables; it stays null until the first read.
        /// </summary>
        private string[] _genresEnumerables;

        /// <summary>
        /// Cache for AirtimeLocalCulture; it stays empty while Airtime is null or empty.
        /// </summary>
        private string _airtimeLocalCulture;
        /// <summary>
        /// Cache for IdAsLong; no value means Id has not been parsed yet.
        /// </summary>
        private long? _idAsLong;

        #endregion Fields

        #region Properties

        public string Title { get; set; }
        public int? Year { get; set; }
        public string Overview { get; set; }
        public DateTime? FirstAired { get; set; }
        public int Runtime { get; set; }
        public string Certification { get; set; }
        public string Network { get; set; }
        public string Country { get; set; }
        public string Trailer { get; set; }
        public string TrailerToEmbed
        {
            get
            {
                if (this.Trailer == null)
                {
                    return FallbackTrailerUrl;
                }

                // Converts a watch URL to its embed form by plain text replacement, so
                // ".../watch?v=abc" becomes ".../embed/abc". URLs without "watch?v=" pass through
                // unchanged.
                return this.Trailer.Replace("watch?v=", "embed/");
            }
        }

        public bool IsTrailerEmpty
        {
            get
            {
                // True when Trailer is null or empty, or when its embed form equals the fallback
                // URL, as happens for a Trailer of exactly that text.
                return string.IsNullOrEmpty(this.Trailer) || string.Equals(FallbackTrailerUrl, this.TrailerToEmbed);
            }
        }

        public string Homepage { get; set; }
        public string Status { get; set; }
        public float? RatingTmdb { get; set; }
        public int? VotesTmdb { get; set; }
        public string RatingTmdbPercent
        {
            // Scales the rating by ten and truncates it, so 7.86 gives "78%"; a missing rating
            // gives "0%".
            get { return ((int)((this.RatingTmdb ?? 0f) * 10f)).ToString() + "%"; }
        }

        public string RatingTmdbFormatted
        {
            // Two decimals in the current culture, so 7.857 gives "7.86" or "7,86"; a null rating
            // gives 0.00.
            get { return (this.RatingTmdb ?? 0f).ToString("F2"); }
        }

        public float Rating { get; set; }
        public int Votes { get; set; }
        public string RatingPercent
        {
            // The same truncating percentage as RatingTmdbPercent, but Rating is never null, so no
            // fallback is needed.
            get { return ((int)(this.Rating * 10f)).ToString() + "%"; }
        }

        public string RatingFormatted
        {
            get { return this.Rating.ToString("F2"); }
        }

        public DateTime? UpdatedAt { get; set; }
        public string Genres { get; set; }

        [Ignore]
        public string[] GenresEnumerables
        {
            get
            {
                if (this._genresEnumerables == null)
                {
                    if (string.IsNullOrEmpty(this.Genres) == false)
                    {
                        // Upper-cases, then splits on semicolons, so "drama;comedy" gives
                        // ["DRAMA", "COMEDY"]. Empty pieces from doubled or trailing separators
                        // are kept.
                        var genres = this.Genres.ToUpperInvariant().Split(';');
                        this._genresEnumerables = genres.Select(g => g).ToArray();
                    }
                    else
                    {
                        // With no genres the array holds one empty string rather than being empty,
                        // so callers always receive at least one element.
                        this._genresEnumerables = new string[] { string.Empty };
                    }
                }

                return this._genresEnumerables;
            }
        }

        public int AiredEpisodes { get; set; }
        public string Airday { get; set; }
        public string Airtime { get; set; }

        public bool TryToGetAirtimeAsDateTime(out DateTime airtime)
        {
            // The out value is the current time even on failure, so only the return value tells
            // whether parsing worked.
            airtime = DateTime.Now;
            var tempAirtime = this.Airtime;

            if (string.IsNullOrEmpty(tempAirtime))
            {
                return false;
            }

            // Only the first two colon-separated parts are read, so "20:00:00" also parses, while
            // "20h00" fails.
            var tmpSplitted = tempAirtime.Split(':');
            if (tmpSplitted.Length < 2)
            {
                return false;
            }

            if (!int.TryParse(tmpSplitted[0], out var hour) ||
                !int.TryParse(tmpSplitted[1], out var minutes))
            {
                return false;
            }

            // Builds today's local date at that hour and minute, so "21:30" gives today at 21:30.
            // An hour over 23 rolls into the next day rather than failing.
            var showAirtime = DateTime.Now.Date.AddMinutes(minutes).AddHours(hour);
            airtime = showAirtime;

            return true;
        }

        [Ignore]
        public string AirtimeLocalCulture
        {
            get
            {
                // Computed only once; later changes to Airtime are not seen.
                if (string.IsNullOrEmpty(this._airtimeLocalCulture) && !string.IsNullOrEmpty(this.Airtime))
                {
                    var tmpSplitted = this.Airtime.Split(':');
                    if (tmpSplitted.Length < 2)
                    {
                        // Text without a colon is shown unchanged.
                        this._airtimeLocalCulture = this.Airtime;
                        return this._airtimeLocalCulture;
                    }

                    if (int.TryParse(tmpSplitted[0], out var hour) && int.TryParse(tmpSplitted[1], out var minutes))
                    {
                        var showAirtime = DateTime.Now.Date.AddMinutes(minutes).AddHours(hour);
                        // Uses the culture's short time pattern "t", so "21:30" may show as "9:30
                        // PM".
                        this._airtimeLocalCulture = showAirtime.ToString("t");
                    }
                    else
                    {
                        this._airtimeLocalCulture = this.Airtime;
                    }
                }

                return this._airtimeLocalCulture;
            }
        }

        [Ignore]
        public long IdAsLong
        {
            get
            {
                if (!this._idAsLong.HasValue)
                {
                    // A null or non-numeric Id gives 0, and that 0 is cached too, so a failed
                    // parse looks the same as an Id of "0".
                    this._idAsLong = long.TryParse(this.Id, out long result) ? result : 0;
                }

                return this._idAsLong ?? 0;
            }
        }

        public string Airtimezone { get; set; }
        public string OrignalName { get; set; }
        public string CreatedBy { get; set; }

        #endregion Properties
        #region Methods

        public override string ToString()
        {
            return this.Title + " - " + this.Id;
        }

        #endregion Methods
    }
}
