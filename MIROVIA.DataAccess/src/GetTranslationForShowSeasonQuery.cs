/*
 * Fetches the title and overview of one season of a show in a target language and stores it in the
 * TranslationForShowSeason table. It follows the same remote, local and save flow as the show
 * translation query, but adds no extra GetParameters to the request.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SQLite;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
	public class GetTranslationForShowSeasonQuery : StandardQueryBase<TranslationForShowSeason>
	{
		private readonly string _showId;
		private readonly int _seasonNumber;
		private readonly string _targetLanguage;

		public GetTranslationForShowSeasonQuery(string id, int seasonNumber, AvailableLanguages targetLanguage)
		{
			NeedAConnectedUser = false;
			_showId = id;
			_seasonNumber = seasonNumber;

			// Portuguese and Brazil share "pt"; every other language falls back to "en".
			switch (targetLanguage)
			{
				case AvailableLanguages.French:
					_targetLanguage = "fr";
					break;
				case AvailableLanguages.Spanish:
					_targetLanguage = "es";
					break;
				case AvailableLanguages.Portuguese:
				case AvailableLanguages.Brazil:
					_targetLanguage = "pt";
					break;
				default:
					_targetLanguage = "en";
					break;
			}
		}

		/// <summary>
		/// For show "1390", season 2 and French this gives "shows/1390/seasons/2/translations/fr".
		/// </summary>
		protected override string UriSuffix => $"shows/{_showId}/seasons/{_seasonNumber}/translations/{_targetLanguage}";

		protected override async Task<TranslationForShowSeason> ExecuteRemoteAsync(CancellationToken cancellationToken)
		{
			GetTranslationResponse[] translationResponse =
				await this.ExecuteGetAsync<GetTranslationResponse[]>(cancellationToken).ConfigureAwait(false);

			// A not-modified answer yields null unless ETag handling is turned off.
			if (IsNotModified && !DisableEtagManagement)
			{
				return null;
			}

			// Only the first translation is kept, and the season number passed in is stamped onto
			// it because the response carries none.
			TranslationForShowSeason result = translationResponse?.Select(t => t.ToTranslationForShowSeason(_showId, _seasonNumber))
				.FirstOrDefault();
			return result;
		}

		/// <summary>
		/// The lookup uses show id, language and season number together, so each season of a show
		/// is stored separately.
		/// </summary>
		protected override Task<TranslationForShowSeason> ExecuteLocalAsync()
		{
			return DbConnectionAsync
				.FindAsync<TranslationForShowSeason>(s => s.ShowId == _showId && s.Language == _targetLanguage && s.SeasonNumber == _seasonNumber);
		}

		/// <summary>
		/// The row's Id is showId_season_language, e.g. "1390_2_fr".
		/// </summary>
		protected override Task SaveLocalAsync(TranslationForShowSeason translationForShow)
		{
			Task task = DbConnectionAsync.RunInTransactionAsync(conn =>
			{
				var toSave = translationForShow;
				conn.InsertOrReplace(toSave);
			});
			return task;
		}

	}
}
