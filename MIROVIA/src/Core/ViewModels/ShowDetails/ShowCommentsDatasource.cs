using System;
using System.ComponentModel;
using System.Threading.Tasks;
using MIROVIA.AsyncHelpers;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.DataAccess;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;
using MIROVIA.Enumerables;
using MIROVIA.Helpers.IOC;

namespace MIROVIA.Core.ViewModels.ShowDetails
{
    /// <summary>
    /// Comments of a show, loaded from trakt one page at a time in the sorting chosen in the
    /// settings. The first page starts loading at once. A failed page is asked again by the next
    /// LoadMoreItemsAsync.
    /// </summary>
    public class ShowCommentsDatasource : ObservableCollectionExtended<CommentViewModel>, ICommentsDataSource
    {
        /// <summary>
        /// An ad slot follows every AdsInterval comments, unless ads are removed.
        /// </summary>
        private const int AdsInterval = 8;

        private readonly AsyncLock _loadMoreItemsAsyncLock = new AsyncLock();
        private readonly bool _disableAds;

        private readonly string _showId;
        private readonly Func<CommentsSorting, int, StandardQueryBase<CommentsResultPage>> _createQuery;

        private int _lastLoadedPage;
        private int _loadedCommentsCount;
        private bool _isLoading;
        private bool _isInError;
        private bool _hasMoreItems;
        private bool _isCommentSourceEmpty;

        public ShowCommentsDatasource(string showId, bool disableAds) : this(showId, disableAds, null)
        {
        }

        /// <summary>
        /// createQuery builds the query for a sorting and a page; null asks for the show's
        /// comments. It is given here, not overridden, because the first load starts in this
        /// constructor, before a derived constructor runs.
        /// </summary>
        protected ShowCommentsDatasource(string showId, bool disableAds, Func<CommentsSorting, int, StandardQueryBase<CommentsResultPage>> createQuery)
        {
            _showId = showId;
            _disableAds = disableAds;
            _createQuery = createQuery ?? ((sorting, page) => new GetCommentsForShowQuery(_showId, sorting, page));

            // The screens never ask for the first page: it is loaded here.
            LoadMoreItemsAsync().FireAndForgetSafeAsync();
        }

        /// <summary>
        /// Public, so that the screens holding this source by its own type can listen to it.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged
        {
            add => base.PropertyChanged += value;
            remove => base.PropertyChanged -= value;
        }

        public bool IsLoading
        {
            get => _isLoading;
            private set
            {
                _isLoading = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsLoading)));
            }
        }

        public bool IsInError
        {
            get => _isInError;
            private set
            {
                _isInError = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsInError)));
            }
        }

        public bool HasMoreItems
        {
            get => _hasMoreItems;
            private set
            {
                _hasMoreItems = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(HasMoreItems)));
            }
        }

        /// <summary>
        /// True once a load ended without error and without any comment.
        /// </summary>
        public bool IsCommentSourceEmpty
        {
            get => _isCommentSourceEmpty;
            private set
            {
                _isCommentSourceEmpty = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsCommentSourceEmpty)));
            }
        }

        public CommentViewModel GetItemAt(int index) => this[index];

        /// <summary>
        /// Drops every loaded comment and loads the first page again, for example after a comment
        /// was deleted.
        /// </summary>
        public async Task ForceReloadAsync()
        {
            using (await _loadMoreItemsAsyncLock.LockAsync())
            {
                _lastLoadedPage = 0;
                _loadedCommentsCount = 0;
                Clear();
            }

            await LoadMoreItemsAsync();
        }

        public async Task LoadMoreItemsAsync()
        {
            // A call made while a load is running returns at once instead of queuing behind the
            // lock.
            if (IsLoading)
            {
                return;
            }

            using (await _loadMoreItemsAsyncLock.LockAsync())
            {
                try
                {
                    IsLoading = true;
                    IsInError = false;
                    IsCommentSourceEmpty = false;

                    var pageToLoad = _lastLoadedPage + 1;
                    var resultPage = await _createQuery(LocalSettingsService.Instance.Display_CommentsSorting, pageToLoad).ExecuteAsync();

                    var adsRemoved = _disableAds || ServiceLocatorMirovia.InAppPurchaseManager.ShouldRemoveAds;

                    // One Reset for the whole page instead of one change per comment.
                    SupressNotification = true;
                    if (resultPage != null)
                    {
                        foreach (var comment in resultPage)
                        {
                            Add(new CommentViewModel(comment));
                            _loadedCommentsCount++;

                            if (!adsRemoved && _loadedCommentsCount % AdsInterval == 0)
                            {
                                // A null comment builds an ad slot.
                                Add(new CommentViewModel(null));
                            }
                        }
                    }

                    _lastLoadedPage = pageToLoad;
                    HasMoreItems = resultPage?.PaginationInfo?.HasMoreItems == true;
                    IsCommentSourceEmpty = Count == 0;
                }
                catch (Exception ex)
                {
                    IsInError = true;
                    HasMoreItems = false;
                    ErrorManagementService.RecordExceptionForAnalytic(ex, GetType().Name, "LoadMoreItemsAsync");
                }
                finally
                {
                    SupressNotification = false;
                    IsLoading = false;
                }
            }
        }
    }
}
