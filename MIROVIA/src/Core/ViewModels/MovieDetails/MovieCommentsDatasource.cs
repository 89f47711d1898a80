using MIROVIA.Core.ViewModels.ShowDetails;
using MIROVIA.DataAccess;

namespace MIROVIA.Core.ViewModels.MovieDetails
{
    /// <summary>
    /// Comments of a movie, paged, sorted and shown like a show's comments.
    /// </summary>
    public class MovieCommentsDatasource : ShowCommentsDatasource
    {
        public MovieCommentsDatasource(string movieId)
            : base(movieId, false, (sorting, page) => new GetCommentsForMovieQuery(movieId, sorting, page))
        {
        }
    }
}
