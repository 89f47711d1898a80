/*
 * Holds one movie's home-screen row as a SQLite record keyed by a string Id, with stored
 * collection, watch, watchlist and rating flags and their times. Ignore properties are derived on
 * first read and cached, so later changes to the fields they read are not reflected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace MIROVIA.Domain
{
	public class MovieInfoOnHome
	{
		public MovieInfoOnHome()
		{
		}

		public MovieInfoOnHome(string g) : this()
		{
			Id = g;
		}

		[PrimaryKey]
		public string Id { get; set; }

		/// <summary>
		/// A null or non-numeric Id yields 0.
		/// </summary>
		[Ignore]
		public long IdAsLong
		{
			get
			{
				if (_idAsLong == null)
				{
					long result;
					_idAsLong = long.TryParse(Id, out result) ? result : 0;
				}
				return _idAsLong.GetValueOrDefault();
			}
		}

		public float? UserRating { get; set; }

		[Ignore]
		public string UserRatingPercent => $"{UserRating.GetValueOrDefault() * 10}%";

		public string ImdbId { get; set; }
		public string TmdbId { get; set; }
		public string Title { get; set; }
		public bool IsCollected { get; set; }
		public bool IsWatched { get; set; }
		public bool IsWatchlisted { get; set; }
		public bool IsRated { get; set; }

		public DateTime? CollectedAt { get; set; }
		public DateTime? WatchlistedAt { get; set; }
		public DateTime? WatchedAt { get; set; }
		public DateTime? RatedAt { get; set; }

		/// <summary>
		/// Returns the latest of the watchlisted, collected and watched times, with each missing
		/// one counting as DateTime.MinValue; RatedAt is not used. The result is never null: with
		/// none set it is DateTime.MinValue.
		/// </summary>
		[Ignore]
		public DateTime? LastActionDate
		{
			get
			{
				if (_LastActionDate == null)
				{
					var collectedAt = CollectedAt.GetValueOrDefault(DateTime.MinValue);
					var watchlistedAt = WatchlistedAt.GetValueOrDefault(DateTime.MinValue);
					var watchedAt = WatchedAt.GetValueOrDefault(DateTime.MinValue);
					_LastActionDate = new[]
					{
						watchlistedAt,
						collectedAt,
						watchedAt
					}.Max();
				}
				return _LastActionDate.Value;
			}
		}

		/// <summary>
		/// Uses InfoOnHome's article-stripping pattern, so Title must be non-null on first read.
		/// </summary>
		[Ignore]
		public string TitleForSort
		{
			get
			{
				if (_titleForSort == null)
					_titleForSort = InfoOnHome._SmartCompareExpression.Replace(Title, string.Empty);

				return _titleForSort;
			}
		}

		public string ImageUrl { get; set; }
		public string ReleasedAt { get; set; }

		/// <summary>
		/// Accepts only the exact yyyy-MM-dd form; null or any other text gives DateTime.MinValue.
		/// AssumeUniversal treats the date as UTC, and the framework returns it converted to local
		/// time.
		/// </summary>
		[Ignore]
		public DateTime ReleasedAtParsed
		{
			get
			{
				if (_releasedAtParsed == null)
					_releasedAtParsed = DateTime.TryParseExact(ReleasedAt, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal, out var releasedAt)
						? releasedAt
						: DateTime.MinValue;

				return _releasedAtParsed.Value;
			}
		}

		public bool IsRecommended { get; set; }

		public override string ToString()
		{
			return $"{Title} - {Id}";
		}

		private long? _idAsLong;
		private DateTime? _LastActionDate;
		private string _titleForSort;
		private DateTime? _releasedAtParsed;
	}
}
