/*
 * Reads the first locally stored show whose TvdbId equals the given id, or null, using only the
 * local database.
 */
using System.Linq;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
	public class GetShowInfoFromTVDbIdQuery :  LocalQuery<ShowInfo>
	{
		private readonly string _tvdbId;

		public GetShowInfoFromTVDbIdQuery(string tvdbId)
		{
			_tvdbId = tvdbId;
		}

		protected override Task<ShowInfo> ExecuteLocalAsync()
		{
			return DbConnectionAsync.Table<ShowInfo>().Where(si => si.TvdbId == _tvdbId).FirstOrDefaultAsync();
		}
	}
}
