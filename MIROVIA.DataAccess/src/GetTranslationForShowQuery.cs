/*
 * Fetches a show's title and overview in one target language and stores it in the local
 * TranslationForShow table, plugging into StandardQueryBase through its remote, local and save
 * overrides. The language enum is mapped to a two-letter code that appears both in the request URI
 * and in the local lookup.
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
	public class GetTranslationForShowQuery : StandardQueryBase<TranslationForShow>
	{
		private readonly string _showId;
		private readonly string _targetLanguage;

		public GetTranslationForShowQuery(string id, AvailableLanguages targetLanguage)
		{
			GetParameters.Add("extended", "full,images");
			NeedAConnectedUser = false;
			_showId = id;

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

		protected override string UriSuffix => $"shows/{_showId}/translations/{_targetLanguage}";

		protected override async Task<TranslationForShow> ExecuteRemoteAsync(CancellationToken cancellationToken)
		{
			GetTranslationResponse[] translationResponse =
				await this.ExecuteGetAsync<GetTranslationResponse[]>(cancellationToken).ConfigureAwait(false);

			// A not-modified answer yields null instead of a translation, unless ETag handling is
			// turned off.
			if (IsNotModified && !DisableEtagManagement)
			{
				return null;
			}

			// The server returns an array, and only its first element is kept; a null or empty
			// array gives null.
			TranslationForShow result = translationResponse?.Select(t => t.ToTranslationForShow(_showId))
				.FirstOrDefault();
			return result;
		}

		/// <summary>
		/// The lookup matches on show id and the mapped code, so a row is found only when its
		/// stored Language equals that code, e.g. "fr".
		/// </summary>
		protected override Task<TranslationForShow> ExecuteLocalAsync()
		{
			return DbConnectionAsync
				.FindAsync<TranslationForShow>(s => s.ShowId == _showId && s.Language == _targetLanguage);
		}

		/// <summary>
		/// The row's Id is built by ToTranslationForShow as showId_language, e.g. "1390_fr".
		/// </summary>
		protected override Task SaveLocalAsync(TranslationForShow translationForShow)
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
