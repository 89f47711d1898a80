/*
 * Bundles an Episode with its ShowInfo and exposes a display title that falls back to a translated
 * placeholder.
 */
using Plugin.Settings.Abstractions;
using MIROVIA.Core.Infra;
using MIROVIA.Core.Common;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;
using MIROVIA.Helpers;
using MIROVIA.i18n;

namespace MIROVIA.Core.ViewModels.ShowDetails {
	public class EpisodeWithShowInfo {
		public EpisodeWithShowInfo(Episode ep, ShowInfo showInfo) {
			this.Episode = ep;
			this.ShowInfo = showInfo;
		}

		/// <summary>
		/// Returns Title only when Episode is non-null and IsTitleUnknow is false. A null Episode
		/// turns the lifted comparison into null == false, which is false, so it falls back to
		/// Translations.Episode_UnknowTitle just as an unknown title does.
		/// </summary>
		public string EpisodeTitle => this.Episode?.IsTitleUnknow == false ? this.Episode.Title : Translations.Episode_UnknowTitle;

		public Episode Episode { get; set; }
		public ShowInfo ShowInfo { get; set; }
	}
}
