/*
 * Holds one comment sorting option: a CommentsSorting value plus the label text for it.
 */
using MIROVIA.Core;
using MIROVIA.Domain.Enums;
using MIROVIA.Helpers;
using MIROVIA.i18n;

namespace MIROVIA.Core.ViewModels.Settings {
	public class AvailableCommentsSorting {
		public CommentsSorting Value { get; set; }
		public string Label { get; set; }
	}
}
