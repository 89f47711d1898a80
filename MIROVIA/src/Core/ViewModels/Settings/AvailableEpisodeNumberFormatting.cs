/*
 * Pairs an EpisodeNumberFormat value with its label as one episode numbering option.
 */
using MIROVIA.Domain.Enums;
using MIROVIA.Helpers;

namespace MIROVIA.Core.ViewModels.Settings {
	public class AvailableEpisodeNumberFormatting {
		public EpisodeNumberFormat Value { get; set; }
		public string Label { get; set; }
	}
}
