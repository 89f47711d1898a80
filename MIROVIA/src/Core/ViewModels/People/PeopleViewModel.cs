/*
 * Opens a person's page by first resolving a TMDb id, either from the navigation context or by
 * looking it up from the trakt id. It then fetches the TMDb details and publishes the age text,
 * the details and the grouped credits, in that order. IsLoading covers the whole load and is
 * cleared on every exit, including the early returns. Cancellation ends the load without a
 * message, while any other failure is recorded and shown as a toast. The credit grouping is static
 * and works only on the details it is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MIROVIA.Common;
using MIROVIA.Core.Infra;
using MIROVIA.Core.ViewModels.ShowDetails;
using MIROVIA.DataAccess.People;
using MIROVIA.DataAccess.Show;
using MIROVIA.Enumerables;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;
using MIROVIA.MVVM.NavigationFramework;

namespace MIROVIA.Core.ViewModels.People
{
    /// <summary>
    /// A person's page: TMDb details, then the credits grouped as shows and movies, as cast and as
    /// crew. The page is opened with "TmdbId", or with the trakt "id" when the TMDb id is unknown.
    /// </summary>
    public class PeopleViewModel : BaseViewModel
    {
        private TmdbPeopleDetails _fullInfo;
        public TmdbPeopleDetails FullInfo
        {
            get => _fullInfo;
            private set => SetProperty(ref _fullInfo, value);
        }

        /// <summary>
        /// Null while the credits load; each group's key is its header, e.g. "12 shows".
        /// </summary>
        private List<KeyedList<string, CreditToDisplay>> _allCredits;
        public List<KeyedList<string, CreditToDisplay>> AllCredits
        {
            get => _allCredits;
            private set => SetProperty(ref _allCredits, value);
        }

        private string _ageToDisplayWithoutPlaceOfBirth;
        /// <summary>
        /// "[x years old]", or empty when the birthday is unknown.
        /// </summary>
        public string AgeToDisplayWithoutPlaceOfBirth
        {
            get => _ageToDisplayWithoutPlaceOfBirth;
            private set => SetProperty(ref _ageToDisplayWithoutPlaceOfBirth, value);
        }

        protected override async Task OnNavigatedToCoreAsync(PageNavigationMode navMode, IDictionary<string, string> context)
        {
            // Coming back to the page keeps what is already shown.
            if (navMode == PageNavigationMode.Back && FullInfo != null)
            {
                return;
            }

            // Both ids stay null when the context is null or lacks the key, which leads to the
            // error toast below.
            string tmdbId = null;
            string traktId = null;
            context?.TryGetValue(NavigationParameter.TmdbId, out tmdbId);
            context?.TryGetValue(NavigationParameter.ItemId, out traktId);

            try
            {
                IsLoading = true;

                // The trakt lookup runs only when no TMDb id was passed, so a given TMDb id wins
                // even if a trakt id is also present.
                if (string.IsNullOrEmpty(tmdbId) && !string.IsNullOrEmpty(traktId))
                {
                    var people = await new GetPeopleDetailsQuery(traktId).ExecuteAsync(OnPageCts.Token);
                    tmdbId = people?.TmdbId;
                }

                // Reached when neither id was given or the trakt lookup returned no TMDb id. The
                // toast is not awaited, and the finally block still clears IsLoading.
                if (string.IsNullOrEmpty(tmdbId))
                {
                    ServiceLocatorMirovia.MessageService.DisplayToastAsync(Translations.People_ErrorWhenLoading_Text).FireAndForgetSafeAsync();
                    return;
                }

                var fullInfo = await new GetPeopleTmdbDetailsQuery(tmdbId).ExecuteAsync(OnPageCts.Token);
                // Missing details end the load without a message and leave FullInfo null, so
                // coming back to the page loads again.
                if (fullInfo == null)
                {
                    return;
                }

                var age = CastToDisplay.ComputeAge(fullInfo.birthday, fullInfo.deathday);
                AgeToDisplayWithoutPlaceOfBirth = age.HasValue ? string.Format(Translations.Cast_Code_Years, age.Value) : string.Empty;
                // Setting FullInfo is what makes the back-navigation check skip reloading, and it
                // is reached only once details have arrived.
                FullInfo = fullInfo;
                AllCredits = ComputeAllCredits(fullInfo.combined_credits);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(PeopleViewModel), nameof(OnNavigatedToCoreAsync));
                // Other failures are both recorded for analytics and shown to the user, and the
                // toast is fired without being awaited.
                ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(ex, Translations.People_ErrorWhenLoading_Text).FireAndForgetSafeAsync();
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Empty groups are left out. Inside a group the newest credits come first, and a title
        /// credited several times (e.g. two crew jobs) is kept once per job.
        /// </summary>
        private static List<KeyedList<string, CreditToDisplay>> ComputeAllCredits(Combined_Credits credits)
        {
            // Null credits or null lists become empty arrays, so the result is then an empty list
            // rather than null.
            var cast = credits?.cast ?? new TmdbPerson[0];
            var crew = credits?.crew ?? new TmdbPerson[0];

            // Groups appear in a fixed order: acting in shows, acting in movies, crew on shows,
            // then crew on movies. A credit that is neither a show nor a movie lands in no group.
            var groups = new List<KeyedList<string, CreditToDisplay>>();
            AddGroup(groups, cast.Where(c => c.IsShow), Translations.People_Code_ActingInXShowsSingle, Translations.People_Code_ActingInXShowsPlural);
            AddGroup(groups, cast.Where(c => c.IsMovie), Translations.People_Code_ActingInXMoviesSingle, Translations.People_Code_ActingInXMoviesPlural);
            AddGroup(groups, crew.Where(c => c.IsShow), Translations.People_Code_CrewingInXShowsSingle, Translations.People_Code_CrewingInXShowsPlural);
            AddGroup(groups, crew.Where(c => c.IsMovie), Translations.People_Code_CrewingInXMoviesSingle, Translations.People_Code_CrewingInXMoviesPlural);

            return groups;
        }

        private static void AddGroup(List<KeyedList<string, CreditToDisplay>> groups, IEnumerable<TmdbPerson> credits, string singleFormat, string pluralFormat)
        {
            // Credits sharing a credit_id collapse to the first one. A null credit_id gets a fresh
            // Guid, so each such credit stays on its own. The highest ReleaseYear then comes
            // first.
            var items = credits
                .GroupBy(c => c.credit_id ?? Guid.NewGuid().ToString())
                .Select(g => g.First())
                .OrderByDescending(c => c.ReleaseYear)
                .Select(c => new CreditToDisplay(c))
                .ToList();

            // An empty group is not added, so no header is shown for it.
            if (!items.Any())
            {
                return;
            }

            // For example, one item uses the single format with 1, while three items use the
            // plural format with 3.
            var header = string.Format(items.Count > 1 ? pluralFormat : singleFormat, items.Count);
            groups.Add(new KeyedList<string, CreditToDisplay>(header, items));
        }
    }
}
