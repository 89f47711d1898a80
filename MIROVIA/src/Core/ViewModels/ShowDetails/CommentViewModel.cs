using System;
using System.Text;
using System.Threading;
using MIROVIA.Core.Common;
using MIROVIA.DataAccess;

namespace MIROVIA.Core.ViewModels.ShowDetails
{
    /// <summary>
    /// One row of a comments list: a comment, or an ad slot when built from a null comment.
    /// </summary>
    public class CommentViewModel
    {
        /// <summary>
        /// Ad rows take ids counting down from -2, since -1 is the footer's id in the lists.
        /// </summary>
        private static long _lastAdId = -1;

        public CommentViewModel(Comment comment)
        {
            if (comment == null)
            {
                IsAd = true;
                IdAsLong = Interlocked.Decrement(ref _lastAdId);
                return;
            }

            Comment = comment;
            IdAsLong = comment.IdAsLong;

            if (comment.CreatedAtLabel == null)
            {
                comment.CreatedAtLabel = DateFormatHelper.GetFormattedValueForFormattedShortDateAndTime(comment.CreatedAt.ToLocalTime());
            }

            // A spoiler stays hidden behind FalseGodText until the user reveals it.
            ForceDisplay = !comment.Spoiler;
            FalseGodText = comment.Spoiler ? ComputeFalseGodText(comment.Text, comment.IdAsLong) : comment.Text;
        }

        public Comment Comment { get; }

        public bool IsAd { get; }

        public long IdAsLong { get; }

        /// <summary>
        /// True once the real text may be shown: at once for a comment without spoiler, after the
        /// user asks for it otherwise.
        /// </summary>
        public bool ForceDisplay { get; set; }

        /// <summary>
        /// Scrambled text of the same shape as the comment (same length, spaces and punctuation),
        /// shown in place of a spoiler.
        /// </summary>
        public string FalseGodText { get; }

        /// <summary>
        /// Letters and digits are replaced by letters drawn from a generator seeded with the comment
        /// id, so a comment always gets the same text.
        /// </summary>
        private static string ComputeFalseGodText(string text, long seed)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            var random = new Random((int)(seed ^ (seed >> 32)));
            var builder = new StringBuilder(text.Length);
            foreach (var c in text)
            {
                if (char.IsLetterOrDigit(c))
                {
                    var letter = (char)('a' + random.Next(26));
                    builder.Append(char.IsUpper(c) ? char.ToUpperInvariant(letter) : letter);
                }
                else
                {
                    builder.Append(c);
                }
            }

            return builder.ToString();
        }
    }
}
