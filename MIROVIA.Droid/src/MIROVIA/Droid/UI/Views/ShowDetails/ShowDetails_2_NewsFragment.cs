/*
 * Shows the news tab of the show details screen. It takes the view model from the hosting
 * ShowDetailsView activity and, through PropertyChanged, keeps a loader, an empty placeholder and
 * a RecyclerView in step with ShowNews and IsShowNewsLoading. Tapped links open through a custom
 * tabs manager while one is bound, and otherwise through a view intent. The manager is created on
 * view creation and on resume, and dropped on pause, stop and destroy. Null entries in the news
 * list become ad rows.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using System;
using System.Collections.Generic;
using MIROVIA.Core.ViewModels.ShowDetails;
using MIROVIA.Domain;
using MIROVIA.Helpers;

namespace MIROVIA.Droid.UI.Views.ShowDetails
{
	public class ShowDetails_2_NewsFragment : AndroidX.Fragment.App.Fragment
	{
		ShowDetailsViewModel _showDetailsViewModel = null;
		View _loader = null;
		private RecyclerView _recyclerView;
		private TextView _emptyPlaceHolder;
		private MiroviaCustomTabActivityManager _customTabsActivityManager;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			using (var perfMonitor = new PerfMonitor("Inflate ShowDetails_2_NewsFragment"))
			{
				base.OnCreateView(inflater, container, savedInstanceState);

				// The cast throws unless the host activity is a ShowDetailsView, which is the only
				// source of the view model.
				_showDetailsViewModel = ((ShowDetailsView)Activity).ViewModel;

				var view = inflater.Inflate(Resource.Layout.fragment_showdetails_news, null);
				perfMonitor.TraceSinceLast("Inflated");

				_loader = view.FindViewById<View>(Resource.Id.ShowDetails_ShowNews_Fragment_LoaderLayout);

				_recyclerView = view.FindViewById<RecyclerView>(Resource.Id.ShowDetails_ShowNews_Fragment_RecyclerView);
				_recyclerView.SetLayoutManager(new LinearLayoutManager(Activity));

				_emptyPlaceHolder = view.FindViewById<TextView>(Resource.Id.ShowDetails_ShowNews_Fragment_NoResult);
				_emptyPlaceHolder.Text = i18n.Translations.ShowDetails_ShowNews_NoNewsToDisplay_Text;
				_emptyPlaceHolder.Visibility = ViewStates.Gone;

				// Removing the handler before adding it keeps a single subscription when the same
				// fragment instance creates its view again; the pager adapter holds one instance
				// per tab.
				_showDetailsViewModel.PropertyChanged -= ViewModel_PropertyChanged;
				_showDetailsViewModel.PropertyChanged += ViewModel_PropertyChanged;

				// Applies state that was set before subscribing. While ShowNews is still null, the
				// list is left without an adapter.
				_loader.Visibility = _showDetailsViewModel.IsShowNewsLoading ? ViewStates.Visible : ViewStates.Gone;
				if (_showDetailsViewModel.ShowNews != null)
				{
					SetRecyclerAdapter();
					ComputeEmptyPlaceHolderVisibility();
				}

				CreateChromeTabInfra();

				return view;
			}
		}

		private void CreateChromeTabInfra()
		{
			if (_customTabsActivityManager != null)
				return;

			// The local copy lets the connected callback check that this manager is still the
			// current one. A late callback after ClearChromeTabInfra or after a newer bind then
			// does nothing.
			var myCustomTabsActivityManager = _customTabsActivityManager = new MiroviaCustomTabActivityManager(Activity);
			// A failed bind leaves the field null, so OnLinkClicked falls back to an intent.
			if (_customTabsActivityManager.BindService(null))
				_customTabsActivityManager.CustomTabsServiceConnected += (_, __) =>
				{
					if (_customTabsActivityManager == myCustomTabsActivityManager)
						_customTabsActivityManager?.Warmup(0L);
				};
			else
				_customTabsActivityManager = null;
		}

		public override void OnDestroy()
		{
			// Unsubscribing drops the view model's reference to this fragment's handler.
			if (_showDetailsViewModel != null)
				_showDetailsViewModel.PropertyChanged -= ViewModel_PropertyChanged;

			ClearChromeTabInfra();

			base.OnDestroy();
		}

		private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case nameof(ShowDetailsViewModel.ShowNews):
					SetRecyclerAdapter();
					ComputeEmptyPlaceHolderVisibility();
					break;
				case nameof(ShowDetailsViewModel.IsShowNewsLoading):
					_loader.Visibility = _showDetailsViewModel.IsShowNewsLoading ? ViewStates.Visible : ViewStates.Gone;
					if (_showDetailsViewModel.IsShowNewsLoading)
						_emptyPlaceHolder.Visibility = ViewStates.Gone;
					ComputeEmptyPlaceHolderVisibility();
					break;
			}
		}

		private void SetRecyclerAdapter()
		{
			// Each change replaces the adapter. The adapter holds the list object itself and reads
			// its Count, so ShowNews must be non-null here.
			_recyclerView.SetAdapter(new ShowNewsRecyclerAdapter(_showDetailsViewModel.ShowNews, OnLinkClicked));
		}

		private void OnLinkClicked(InfoItem item)
		{
			// Null items and items with a null or empty link are ignored.
			if (item == null || string.IsNullOrEmpty(item.Link))
				return;

			if (_customTabsActivityManager != null)
				_customTabsActivityManager.LaunchUrl(item.Link, null, false);
			else
			{
				var i = new Intent(Intent.ActionView, Android.Net.Uri.Parse(item.Link));
				Activity.StartActivity(i);
			}
		}

		public override void OnStop()
		{
			base.OnStop();
			ClearChromeTabInfra();
		}
		public override void OnResume()
		{
			base.OnResume();
			CreateChromeTabInfra();
		}
		public override void OnPause()
		{
			base.OnPause();
			ClearChromeTabInfra();
		}

		private void ClearChromeTabInfra()
		{
			// Unbinds only when a connection exists. The field is cleared either way, so the next
			// OnResume binds again.
			if (_customTabsActivityManager?.Connection != null)
				Activity.UnbindService(_customTabsActivityManager.Connection);
			_customTabsActivityManager = null;
		}

		void ComputeEmptyPlaceHolderVisibility()
		{
			_emptyPlaceHolder.Visibility = _showDetailsViewModel.IsShowNewsEmpty ? ViewStates.Visible : ViewStates.Gone;
		}

		/// <summary>
		/// Uses two view types over the news list. A null entry is type 1 and gets the ad layout
		/// with no click handler; any other entry is type 0 and gets a clickable news row.
		/// </summary>
		internal class ShowNewsRecyclerAdapter : RecyclerView.Adapter
		{
			List<InfoItem> _showNews;
			readonly Action<InfoItem> _onClick;

			public ShowNewsRecyclerAdapter(List<InfoItem> showNews, Action<InfoItem> onClick)
			{
				_showNews = showNews;
				_onClick = onClick;
			}

			public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
			{
				ShowDetailsNewsViewHolder vh = holder as ShowDetailsNewsViewHolder;

				var notif = _showNews[position];
				vh.Fill(notif);
			}

			public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
			{
				if (viewType > 0)
					return new ShowDetailsNewsViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.recycler_item_shows_news_ad, parent, false), null, isAd: true);
				else
					return new ShowDetailsNewsViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.recycler_item_shows_news, parent, false), _onClick);
			}

			public override int GetItemViewType(int position) => _showNews[position] == null ? 1 : 0;

			public override int ItemCount => _showNews.Count;

			public class ShowDetailsNewsViewHolder : RecyclerView.ViewHolder
			{
				public TextView Title { get; }
				public TextView When { get; }
				public AdControl AdControl { get; set; }
				public bool IsAd { get; private set; }
				public InfoItem Item { get; private set; }

				/// <summary>
				/// For ads, the inflated root itself is taken as the AdControl. For news rows, the
				/// click handler reads Item at click time, so a recycled holder reports the item it
				/// last displayed.
				/// </summary>
				public ShowDetailsNewsViewHolder(View view, Action<InfoItem> onClick = null, bool isAd = false) : base(view)
				{

					if (isAd)
					{
						IsAd = true;
						AdControl = view as AdControl;
					}
					else
					{
						view.Clickable = true;
						view.Click += (_, __) =>
						{
							onClick(Item);
						};

						When = view.FindViewById<TextView>(Resource.Id.ShowDetails_ShowNews_Item_When_Label);
						Title = view.FindViewById<TextView>(Resource.Id.ShowDetails_ShowNews_Item_Title_Label);
					}
				}

				internal void Fill(InfoItem item)
				{
					// A null item is an ad slot, and the ad is reloaded each time the row is
					// bound.
					if (item == null)
					{
						AdControl.Reload();
						return;
					}

					Item = item;

					Title.Text = item.Title;
					When.Text = Core.Common.DateFormatHelper.GetFormattedValueForFormattedShortDateAndTime(item.Date.DateTime);
				}
			}
		}
	}
}
