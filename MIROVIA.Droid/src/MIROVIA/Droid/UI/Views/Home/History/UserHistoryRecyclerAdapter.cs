/*
 * Flattens the history groups once, in the constructor, into two parallel arrays: a view type per
 * position and the object bound there. RecyclerView asks for the type of a position, gets one of
 * three holders (day header, ad, play) and binds it from the runtime type of the stored object. A
 * play cell follows its ImageUrlManager through a weak subscription, so an image URL known later
 * still reaches the cell, and recycling cancels its pending image load. A tap opens the movie or
 * show page; a long press removes one of the user's own plays after a question.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Square.Picasso;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.Helpers;
using MIROVIA.Core.ViewModels.Home;
using MIROVIA.Domain.Enums;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Enumerables;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;
using MIROVIA.Helpers.WeakSubscription;

namespace MIROVIA.Droid.UI.Views.Home.History
{
    /// <summary>
    /// The history grouped by day, as one flat list: a header per day followed by its items, and
    /// the ad slots the view model put between the days.
    /// </summary>
    public class UserHistoryRecyclerAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// These values are the view types RecyclerView passes back to OnCreateViewHolder.
        /// </summary>
        private const int ViewTypeHeader = 0;
        private const int ViewTypeItem = 1;
        private const int ViewTypeAd = 2;

        /// <summary>
        /// Both arrays have the same length; an ad's slot in _items holds null.
        /// </summary>
        private readonly int[] _viewTypes;
        private readonly object[] _items;

        /// <summary>
        /// Groups [Monday with 2 plays, ad, Tuesday with 1] give types [0,1,1,2,0,1] and items
        /// [Monday, play, play, null, Tuesday, play], so ItemCount is 6.
        /// </summary>
        public UserHistoryRecyclerAdapter(List<KeyedList<FriendHistoryGroup, HistoryItem>> items)
        {
            var viewTypes = new List<int>();
            var flattened = new List<object>();
            // A null list gives an empty adapter.
            foreach (var group in items ?? new List<KeyedList<FriendHistoryGroup, HistoryItem>>())
            {
                // An ad group takes one slot; any items it holds are not listed.
                if (group.Key.IsAd)
                {
                    viewTypes.Add(ViewTypeAd);
                    flattened.Add(null);
                    continue;
                }

                viewTypes.Add(ViewTypeHeader);
                flattened.Add(group.Key);
                foreach (var historyItem in group)
                {
                    viewTypes.Add(ViewTypeItem);
                    flattened.Add(historyItem);
                }
            }

            _viewTypes = viewTypes.ToArray();
            _items = flattened.ToArray();
        }

        public override int ItemCount => _viewTypes.Length;

        public override int GetItemViewType(int position)
        {
            // A position outside the arrays falls back to the play type.
            return position >= 0 && position < _viewTypes.Length ? _viewTypes[position] : ViewTypeItem;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var inflater = LayoutInflater.From(parent.Context);
            switch (viewType)
            {
                case ViewTypeHeader:
                    // The parent gives the layout parameters; RecyclerView attaches the view
                    // itself.
                    return new UserHistoryViewHolder(inflater.Inflate(Resource.Layout.user_history_header, parent, false), isHeader: true);
                case ViewTypeAd:
                    return new UserHistoryViewHolder(inflater.Inflate(Resource.Layout.control_ad, parent, false), isHeader: false, isAd: true);
                default:
                    return new UserHistoryViewHolder(inflater.Inflate(Resource.Layout.user_history_item, parent, false), isHeader: false);
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                var viewHolder = (UserHistoryViewHolder)holder;
                // The null of an ad slot matches no case, so ads get nothing here; their control
                // is set up in the holder constructor.
                switch (_items[position])
                {
                    case FriendHistoryGroup group:
                        viewHolder.Fill(group);
                        break;
                    case HistoryItem historyItem:
                        viewHolder.Fill(historyItem);
                        break;
                }
            }
            catch (Exception ex)
            {
                // A failing bind is recorded and leaves the cell as it is, without stopping the
                // list.
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(UserHistoryRecyclerAdapter), nameof(OnBindViewHolder));
            }
        }

        public override void OnViewRecycled(Java.Lang.Object holder)
        {
            // Only play cells find an image view; header and ad holders keep Image null.
            if (holder is UserHistoryViewHolder { Image: not null } viewHolder)
            {
                Picasso.Get().CancelRequest(viewHolder.Image);
            }

            base.OnViewRecycled(holder);
        }

        /// <summary>
        /// A day header, an ad, or one play: the show (or movie), the episode, when it was
        /// watched and by whom when it is a friend's.
        /// </summary>
        public class UserHistoryViewHolder : RecyclerView.ViewHolder
        {
            /// <summary>
            /// The play last bound to this cell, read again by clicks, image events and removal.
            /// </summary>
            private HistoryItem _item;
            private NotifyPropertyChangedEventSubscription _imageSubscription;

            public TextView Title { get; }
            public TextView Subtitle { get; }
            public TextView WatchedAt { get; }
            public TextView FriendName { get; }
            public ImageView Image { get; }

            public UserHistoryViewHolder(View view, bool isHeader, bool isAd = false) : base(view)
            {
                // An ad cell only sets up its control and finds no fields.
                if (isAd)
                {
                    (view as AdControl)?.Init();
                    return;
                }

                // A header cell only has its title.
                if (isHeader)
                {
                    Title = view.FindViewById<TextView>(Resource.Id.title);
                    return;
                }

                Image = view.FindViewById<ImageView>(Resource.Id.image);
                Title = view.FindViewById<TextView>(Resource.Id.showTitle);
                Subtitle = view.FindViewById<TextView>(Resource.Id.episodeTitle);
                WatchedAt = view.FindViewById<TextView>(Resource.Id.airInfos);
                FriendName = view.FindViewById<TextView>(Resource.Id.name);

                // Taps and long presses are wired only on play cells.
                view.Clickable = true;
                view.Click += (_, _) => Click();
                view.LongClickable = true;
                view.LongClick += (_, _) => RemoveAsync().FireAndForgetSafeAsync();
            }

            internal void Fill(FriendHistoryGroup group)
            {
                Title.Text = group.Name;
            }

            internal void Fill(HistoryItem item)
            {
                _item = item;
                var episode = item.Episode;

                Title.Text = episode.ShowTitle;
                // A play of an episode is stored with the show's type; a movie has no episode line.
                if (episode.Type != MediaItemType.Movie)
                {
                    Subtitle.Visibility = ViewStates.Visible;
                    // The formatted episode number, then " - " and the episode title.
                    Subtitle.Text = EpisodeNumberFormatter.FormatEpisodeNumber(episode.Season, episode.Number, episode.AbsoluteNumber) + " - " + episode.Title;
                }
                else
                {
                    Subtitle.Visibility = ViewStates.Gone;
                }

                var watchedAt = episode.WatchedAtLocalTime;
                // The local watch time as a date and an hour.
                WatchedAt.Text = DateFormatHelper.GetFormattedValueForDate(watchedAt) + " " + DateFormatHelper.GetFormattedValueForHour(watchedAt);

                // The user's own plays hide the name; a friend's play shows the friend's display
                // name.
                FriendName.Visibility = item.IsCurrentUser ? ViewStates.Gone : ViewStates.Visible;
                FriendName.Text = item.IsCurrentUser ? string.Empty : item.Friend?.DisplayName;

                // The image URL may only be known later: the cell follows its manager until it is
                // bound to another play.
                _imageSubscription?.Dispose();
                _imageSubscription = item.ImageUrlManager.WeakSubscribe(OnImagePropertyChanged);
                LoadImage(item.ImageUrlManager.FinalImageUrl);
            }

            private void OnImagePropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                // Other properties, and events from a manager no longer tied to the bound play,
                // are ignored.
                if (e.PropertyName != nameof(ImageUrlManager.FinalImageUrl) || sender != _item?.ImageUrlManager)
                    return;

                // The URL is read again when the action runs, so a rebind in between loads the new
                // play's image.
                ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() => LoadImage(_item?.ImageUrlManager.FinalImageUrl));
            }

            private void LoadImage(string url)
            {
                // The pending load is cancelled first, so a slow earlier request cannot overwrite
                // this image.
                Picasso.Get().CancelRequest(Image);
                if (string.IsNullOrEmpty(url))
                {
                    Image.SetImageResource(ThemeHelper.WidePlaceholder);
                    return;
                }

                // The "UserHistory" tag ties the load to the fragment's scroll listener and its
                // cancel on destroy.
                Picasso.Get().Load(url)
                    .Tag("UserHistory")
                    .Placeholder(ThemeHelper.WidePlaceholder)
                    .Fit()
                    .CenterInside()
                    .Into(Image);
            }

            /// <summary>
            /// A long press on one of my own plays asks, then removes it from my history, through
            /// the view model of the page the list stands on (the history page has its own).
            /// </summary>
            private async Task RemoveAsync()
            {
                // Copied, so a rebind while the question is open does not change the removed play.
                var item = _item;
                // Friends' plays and cells without a play are not removable.
                if (item?.IsCurrentUser != true)
                    return;

                // The question names the play by its title and watch time; removal goes through
                // UserHistoryView's view model when the list is on that page, else
                // HomeView.ViewModel.
                if (await ServiceLocatorMirovia.MessageService.AskQuestionAsync(Title.Text + " " + WatchedAt.Text, Translations.HistoryItem_Remove))
                    await ((ItemView.Context as UserHistory.UserHistoryView)?.ViewModel ?? HomeView.ViewModel).RemoveFromHistoryAsync(item);
            }

            /// <summary>
            /// A movie opens the movie page; an episode opens the show page at that episode.
            /// </summary>
            private void Click()
            {
                // A cell without a bound play does nothing.
                var episode = _item?.Episode;
                if (episode == null)
                    return;

                ServiceLocatorMirovia.AnalyticsService.SendAction("action", "open history item");
                if (episode.Type == MediaItemType.Movie)
                {
                    ServiceLocatorMirovia.NavigationService.NavigateToMoviePage(episode.ShowId, episode.ShowTitle);
                }
                else
                {
                    // A missing episode id is passed as an empty string.
                    ServiceLocatorMirovia.NavigationService.NavigateToShowPage(episode.ShowId, episode.ShowTitle, episode.EpisodeId ?? string.Empty);
                }
            }
        }
    }
}
