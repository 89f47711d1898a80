using System;

namespace MIROVIA.DataAccess {
	/// <summary>
	/// Exception for when a banned user is trying to upload a comment.
	/// </summary>
	[Serializable]
	public class BannedUserFromCommentingException : Exception {
		/// <summary>Empty exception constructor.</summary>
		public BannedUserFromCommentingException() {
		}

		/// <summary>Initialize class with message.</summary>
		public BannedUserFromCommentingException(string c) : base(c) {
		}

		/// <summary>Initialize class with message and exception.</summary>
		public BannedUserFromCommentingException(string c, Exception e) : base(c, e) {
		}
	}
}
