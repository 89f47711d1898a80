/*
 * Reads the locally stored MovieInfo whose ImdbId matches the constructor's id.
 * FirstOrDefaultAsync gives null when no row matches and the first row when several do.
 */
using System.Linq;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
	public class GetMovieInfoFromImdbdQuery : LocalQuery<MovieInfo>
	{
		private readonly string _imdbId;

		public GetMovieInfoFromImdbdQuery(string imdbId)
		{
			_imdbId = imdbId;
		}

		protected override async Task<MovieInfo> ExecuteLocalAsync()
		{
			return await DbConnectionAsync.Table<MovieInfo>().Where(si => si.ImdbId == _imdbId).FirstOrDefaultAsync().ConfigureAwait(false);
		}
	}
}
