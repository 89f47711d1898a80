using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.Common;
using MIROVIA.Core.ViewModels.MovieDetails;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.Trending;
using MIROVIA.Domain;
using MIROVIA.Enumerables;
using MIROVIA.MVVM;

namespace MIROVIA.Core.ViewModels.MoviesLists
{
    public class MovieSuggestionGroup : BindableBase
    {
        private readonly CancellationToken _cancellationToken;

        public string Key { get; set; }

        public bool IsAd { get; set; }

        public bool ShouldBeDisplayedAsCarousel { get; set; }

        public bool IsOnDemandLoad => LoadFunction != null;

        public Func<Task<List<MovieInfo>>> LoadFunction { get; set; }

        public ObservableKeyedList<MovieSuggestionGroup, MovieSuggestion> RelatedList { get; set; }

        public List<MovieInfoOnHome> MovieInfoOnHome { get; set; }

        /// <summary>
        /// A queryable group fills its row on demand through LoadFunction, so it is shown as a
        /// carousel; an advertising group is an empty ad row.
        /// </summary>
        public MovieSuggestionGroup(string key, bool isAdvertising = false, bool isQueryable = false)
        {
            Key = key;
            IsAd = isAdvertising;
            ShouldBeDisplayedAsCarousel = isQueryable;
        }

        /// <summary>
        /// A genre group loads the trending movies of that genre on demand, and it is shown as a
        /// carousel.
        /// </summary>
        public MovieSuggestionGroup(string key, CancellationToken cancellationToken, string genre, List<MovieInfoOnHome> movieInfoOnHomes)
            : this(key, isAdvertising: false, isQueryable: true)
        {
            _cancellationToken = cancellationToken;
            MovieInfoOnHome = movieInfoOnHomes;
            LoadFunction = () =>
            {
                GetTrendingMoviesQuery query = new GetTrendingMoviesQuery(true, genre)
                {
                    DisableReadFromCache = true
                };
                return query.ExecuteAsync(_cancellationToken);
            };
        }

        public async Task LoadAsync()
        {
            try
            {
                base.IsLoading = true;
                // This requires LoadFunction and RelatedList to be set, so only groups built with
                // a LoadFunction and given a RelatedList can load.
                List<MovieInfo> relatedMovies = await LoadFunction() ?? new List<MovieInfo>();
                // Movies the user already has are removed, so the rows only suggest new ones.
                if (MovieInfoOnHome != null)
                {
                    relatedMovies = relatedMovies.Where(m => MovieInfoOnHome.All(i => i.Id != m.Id)).ToList();
                }

                // A cancelled load adds nothing, but IsLoading is still cleared below.
                if (_cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                if (relatedMovies.Any())
                {
                    RelatedList.AddRange(from m in relatedMovies.Distinct(MovieInfoEqualityComparer.Instance)
                                         select new MovieSuggestion(m));
                }
            }
            catch (OperationCanceledException)
            {
                // A newer load of the rows cancelled this one.
            }
            catch (Exception e)
            {
                // A row that fails to load stays empty; the other rows are not affected.
                ErrorManagementService.RecordExceptionForAnalytic(e, nameof(MovieSuggestionGroup), nameof(LoadAsync));
            }
            finally
            {
                base.IsLoading = false;
            }
        }
    }
}
