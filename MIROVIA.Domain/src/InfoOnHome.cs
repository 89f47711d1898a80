/*
 * Holds one show's home-screen row as a SQLite record keyed by a string Id. Properties marked
 * Ignore are not stored but derived from stored ones. Most are computed on first read and cached
 * in private fields, so later changes to Id, NextEpisode or Title do not show in them.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SQLite;

namespace MIROVIA.Domain
{
	public class InfoOnHome
	{
		public InfoOnHome()
		{
		}

		public InfoOnHome(string g) : this()
		{
			Id = g;
		}

		[PrimaryKey]
		public string Id { get; set; }

		/// <summary>
		/// A null or non-numeric Id yields 0, so "123" gives 123 and "abc" gives 0.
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

		public string TvDbId { get; set; }
		public string TmdbId { get; set; }
		public string NextEpisode { get; set; }
		public string NextEpisodeNumber { get; set; }

		/// <summary>
		/// A null NextEpisode stays null, so the value is recomputed on each read. Otherwise "a; b"
		/// becomes "a - b".
		/// </summary>
		[Ignore]
		public string NextEpisodeOn1Line
		{
			get
			{
				if (_nextEpisodeOn1Line == null)
				{
					_nextEpisodeOn1Line = NextEpisode?.Replace("; ", " - ");
				}
				return _nextEpisodeOn1Line;
			}
		}

		[Ignore]
		public string NextEpisodeOn2Lines
		{
			get
			{
				if (_nextEpisodeOn2Lines == null)
				{
					_nextEpisodeOn2Lines = NextEpisode?.Replace("; ", "\n");
				}
				return _nextEpisodeOn2Lines;
			}
		}

		/// <summary>
		/// Built from the two-line form, so "a; b - c" ends up as a, b and c on separate lines.
		/// </summary>
		[Ignore]
		public string NextEpisodeOn3Lines
		{
			get
			{
				if (_nextEpisodeOn3Lines == null)
				{
					_nextEpisodeOn3Lines = NextEpisodeOn2Lines?.Replace(" - ", "\n");
				}
				return _nextEpisodeOn3Lines;
			}
		}

		/// <summary>
		/// Depends only on EpisodeLeft, not on whether NextEpisode has text.
		/// </summary>
		[Ignore]
		public bool HasNextEpisode => EpisodeLeft > 0;

		public string Title { get; set; }

		/// <summary>
		/// Title must be non-null on first read, because Regex.Replace throws on null input.
		/// </summary>
		[Ignore]
		public string TitleForSort
		{
			get
			{
				if (_titleForSort == null)
					_titleForSort = _SmartCompareExpression.Replace(Title, string.Empty);

				return _titleForSort;
			}
		}

		public string ImageUrl { get; set; }
		public bool IsShowEnded { get; set; }
		public int EpisodeLeft { get; set; }
		public int AlreadySeenEpisode { get; set; }
		public DateTime LastActionTime { get; set; }
		public DateTime NextEpisodeAirDate { get; set; }
		public bool IsHidden { get; set; }
		public bool IsNextEpisodeUnknown { get; set; }
		public string Channel { get; set; }

		public bool IsRecommended { get; set; }
		public float? UserRating { get; set; }

		/// <summary>
		/// Multiplies the rating by 10, with null counting as 0, so 7.5 gives "75%".
		/// </summary>
		[Ignore]
		public string UserRatingPercent => $"{UserRating.GetValueOrDefault() * 10}%";

		public override string ToString()
		{
			return $"{Id} - {Title} - {NextEpisode} - HasNextEpisode={HasNextEpisode} - IsHidden={IsHidden}";
		}

		private long? _idAsLong;
		private string _nextEpisodeOn1Line;
		private string _nextEpisodeOn2Lines;
		private string _nextEpisodeOn3Lines;
		private string _titleForSort;
		/// <summary>
		/// Strips one leading article and any whitespace after it, ignoring case, so "the  Office"
		/// becomes "Office". MovieInfoOnHome reuses this pattern.
		/// </summary>
		internal static readonly Regex _SmartCompareExpression = new Regex(@"^(?:A |The |Le |Les )\s*", RegexOptions.CultureInvariant | RegexOptions.Singleline | RegexOptions.IgnoreCase);
	}
}
