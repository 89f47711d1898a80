/*
 * Drives the core's services and view models against the stub services. The tests cover a full
 * synchronisation read back through the local home query, settings persistence, and view models
 * that fill in after Init. Each loading test waits on a condition through
 * ServicesFixture.WaitForAsync rather than on a returned task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MIROVIA.Core.Common;
using MIROVIA.Core.DataManagement;
using MIROVIA.Core.ViewModels.Home;
using MIROVIA.Core.ViewModels.ListContent;
using MIROVIA.Core.ViewModels.MovieDetails;
using MIROVIA.Core.ViewModels.ShowDetails;
using MIROVIA.DataAccess;
using MIROVIA.DataAccess.InfoOnHomeLocal;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;
using Xunit;

namespace MIROVIA.Tests
{
    /// <summary>The core's services and view models against stubs/Services.</summary>
    [Collection("services")]
    public class CoreTests
    {
        private readonly ServicesFixture _services;

        public CoreTests(ServicesFixture services)
        {
            _services = services;
        }

        [Fact]
        public async Task SynchronisationListsTheWatchedShowsWithTheirNextEpisode()
        {
            await _services.SignInAsync();
            // Show 1003 gets episodes 10030101 and 10030102 as its plays; the home entry below
            // then counts 2 seen and gives S1E3 as the next one.
            await _services.OnlyWatchedElsewhereAsync("1003", "10030101", "10030102");

            await SynchronisationService.StartAsync();

            // Assert.Single with a predicate also fails if synchronisation stored the show twice.
            var kitchen = Assert.Single(await new GetLocalInfoOnHomeQuery().ExecuteLocalAsync(), h => h.Id == "1003");
            Assert.Equal(2, kitchen.AlreadySeenEpisode);
            Assert.Equal("S1E3", kitchen.NextEpisodeNumber);
            Assert.True(LocalSettingsService.Instance.IsFirstSyncEverDone);
        }

        [Fact]
        public void AChangedSettingSurvivesANewSettingsService()
        {
            LocalSettingsService.Instance.Data_HomeSortChoice = HomeSortOption.AlphabeticReverse;

            // A fresh instance reads the value back, so the setting must be stored beyond the
            // memory of the Instance object.
            Assert.Equal(HomeSortOption.AlphabeticReverse, new LocalSettingsService().Data_HomeSortChoice);
        }

        [Fact]
        public async Task AMovieShowsItsDetails()
        {
            var movie = new MovieDetailsViewModel();
            // Init takes the navigation parameters as a string dictionary; only the id is given.
            movie.Init(new Dictionary<string, string> { ["id"] = "2002" });

            await ServicesFixture.WaitForAsync(() => movie.MovieInfo?.Title != null && !movie.IsLoading);
            Assert.Equal("Fourth Signal", movie.MovieInfo.Title);
        }

        [Fact]
        public async Task AListShowsItsContent()
        {
            await _services.SignInAsync();
            var list = await new CreateAListQuery("Weekend", "For rainy weekends").ExecuteAsync();
            await new AddMediaItemToAListQuery(list.Id, "1004", "me", MediaItemType.Show).ExecuteAsync();
            await new AddMediaItemToAListQuery(list.Id, "2003", "me", MediaItemType.Movie).ExecuteAsync();

            var content = new ListContentViewModel();
            content.Init(new Dictionary<string, string> { ["id"] = list.Id });

            // Items may hold ads between the entries, so only non-ad items are counted: one show
            // and one movie. While Items is null the comparison is false and the wait goes on.
            await ServicesFixture.WaitForAsync(() => content.Items?.Count(i => !i.IsAd) == 2);
        }

        [Fact]
        public async Task AShowShowsItsComments()
        {
            var comments = new ShowCommentsDatasource("1001", true);

            await ServicesFixture.WaitForAsync(() => !comments.IsLoading && comments.Count > 0);
            Assert.All(comments, c => Assert.False(string.IsNullOrEmpty(c.Comment?.Text)));
        }
    }
}
