/*
 * Two narrow views mapped onto the ShowInfo table: one reads just id, status and update time, the
 * other adds translated overview and title.
 */
using SQLite;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
	[Table("ShowInfo")]
	public class ShowStatusAndUpdatedAt
	{
		public string Id { get; set;}
		public string Status { get; set; }
		public System.DateTime? UpdatedAt { get; set; }
	}

	[Table("ShowInfo")]
	internal class ShowInfoLighTranslated : ShowInfoLight
	{
		public string OverviewTranslated { get; set; }
		public string TitleTranslated { get; set; }
	}
}
