/*
 * Shows the upcoming episodes tab of the show details screen. It takes the view model from the
 * hosting ShowDetailsView activity and subscribes to PropertyChanged. It keeps a loader, an empty
 * placeholder and a RecyclerView in step with IncomingEpisodes and IsLoadingIncomingEpisodes. The
 * nested adapter renders a flattened list in which each row pairs a day group with one episode.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using System;
using System.Collections.Generic;
using MIROVIA.Core.Helpers;
using MIROVIA.Core.ViewModels.Home;
using MIROVIA.Core.ViewModels.ShowDetails;
using MIROVIA.i18n;

namespace MIROVIA.Droid.UI.Views.ShowDetails
{
	public class ShowDetails_4_CalendarFragment : AndroidX.Fragment.App.Fragment
	{
		ShowDetailsViewModel _showDetailsViewModel = null;
		View _loader = null;
		private RecyclerView _recyclerView;
		private TextView _emptyPlaceHolder;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			_showDetailsViewModel = ((ShowDetailsView)Activity).ViewModel;

			var view = inflater.Inflate(Resource.Layout.fragment_showdetails_calendar, null);

			// These view ids carry Home incoming episodes names but are looked up in the calendar
			// layout inflated above.
			_loader = view.FindViewById<View>(Resource.Id.Home_IncomingEpisodes_Fragment_LoaderLayout);

			_recyclerView = view.FindViewById<RecyclerView>(Resource.Id.Home_IncomingEpisodes_Fragment_RecyclerView);
			_recyclerView.SetLayoutManager(new LinearLayoutManager(Activity));

			_emptyPlaceHolder = view.FindViewById<TextView>(Resource.Id.Home_IncomingEpisodes_Fragment_NoResult);
			_emptyPlaceHolder.Text = Translations.ShowDetails_Calendar_EmptyPlaceholder_Text;
			_emptyPlaceHolder.Visibility = ViewStates.Gone;

			// Removing before adding keeps one subscription when the reused fragment instance
			// recreates its view.
			_showDetailsViewModel.PropertyChanged -= ViewModel_PropertyChanged;
			_showDetailsViewModel.PropertyChanged += ViewModel_PropertyChanged;

			// Applies state that changed before subscribing. The adapter is set only once
			// IncomingEpisodes exists.
			_loader.Visibility = _showDetailsViewModel.IsLoadingIncomingEpisodes ? ViewStates.Visible : ViewStates.Gone;
			if (_showDetailsViewModel.IncomingEpisodes != null)
			{
				SetIncomingEpisodeAdapter();
				ComputeEmptyPlaceHolderVisibility();
			}

			return view;
		}

		public override void OnDestroy()
		{
			if (_showDetailsViewModel != null)
				_showDetailsViewModel.PropertyChanged -= ViewModel_PropertyChanged;

			base.OnDestroy();
		}

		private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case nameof(ShowDetailsViewModel.IncomingEpisodes):
					SetIncomingEpisodeAdapter();
					ComputeEmptyPlaceHolderVisibility();
					break;
				case nameof(ShowDetailsViewModel.IsLoadingIncomingEpisodes):
					_loader.Visibility = _showDetailsViewModel.IsLoadingIncomingEpisodes ? ViewStates.Visible : ViewStates.Gone;
					if (_showDetailsViewModel.IsLoadingIncomingEpisodes)
						_emptyPlaceHolder.Visibility = ViewStates.Gone;
					ComputeEmptyPlaceHolderVisibility();
					break;
			}
		}

		private void SetIncomingEpisodeAdapter()
		{
			// Each change builds a new adapter over the flattened list returned by the view model,
			// replacing the old adapter instead of notifying it.
			_recyclerView.SetAdapter(new ShowDetailsIncomingEpRecyclerAdapter(_showDetailsViewModel.GetIncomingEpisodesFlattened()));
		}

		void ComputeEmptyPlaceHolderVisibility()
		{
			// Visibility follows only IsIncomingEpisodesEmpty, so it is recomputed again when
			// loading ends.
			_emptyPlaceHolder.Visibility = _showDetailsViewModel.IsIncomingEpisodesEmpty ? ViewStates.Visible : ViewStates.Gone;
		}

		/// <summary>
		/// Only one view type exists, so every row repeats its group's heading, taken from Item1,
		/// above the episode taken from Item2.
		/// </summary>
		internal class ShowDetailsIncomingEpRecyclerAdapter : RecyclerView.Adapter
		{
			readonly List<Tuple<IncomingEpisodeGroupInfo, IncomingEpisodeViewModel>> _data;

			public ShowDetailsIncomingEpRecyclerAdapter(List<Tuple<IncomingEpisodeGroupInfo, IncomingEpisodeViewModel>> getIncomingEpisodesFlattened)
			{
				_data = getIncomingEpisodesFlattened;
			}

			public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
			{
				ShowDetailsIncomingEpisodeViewHolder vh = holder as ShowDetailsIncomingEpisodeViewHolder;

				var tuple = _data[position];
				var notif = tuple.Item2;
				// Groups flagged DisplayLabelInstead show their Label and no countdown text.
				// Others show "DayName DayInMonth, Year" followed by DayBeforeDateLabel.
				if (tuple.Item1.DisplayLabelInstead)
				{
					vh.WhenTitle.Text = tuple.Item1.Label;
					vh.InHowManyDaysText.Text = string.Empty;
				}
				else
				{
					vh.WhenTitle.Text = tuple.Item1.DayName + " " + tuple.Item1.DayInMonth + ", " + tuple.Item1.Year;
					vh.InHowManyDaysText.Text = tuple.Item1.DayBeforeDateLabel;
				}
				// Shown as the episode number from EpisodeNumberFormatter, a colon and the title.
				// The next line joins RealAirtime, the translated channel link text and the show's
				// network, separated by spaces.
				vh.EpisodeTitle.Text = EpisodeNumberFormatter.FormatEpisodeNumber(notif.Episode) + ": " + notif.EpisodeTitle;
				vh.AirInfos.Text = notif.RealAirtime + " " + Translations.Home_Incoming_OnChannelLink_Text + " " + notif.ShowInfo.Network;
			}

			public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
			{
				return new ShowDetailsIncomingEpisodeViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.recycler_item_show_upcoming, parent, false));
			}

			public override int ItemCount => _data.Count;
			public class ShowDetailsIncomingEpisodeViewHolder : RecyclerView.ViewHolder
			{
				public TextView AirInfos { get; }
				public TextView EpisodeTitle { get; }
				public TextView WhenTitle { get; }
				public TextView InHowManyDaysText { get; }

				/// <summary>
				/// Looks up the four labels once per holder, so binding only sets their text.
				/// </summary>
				public ShowDetailsIncomingEpisodeViewHolder(View view) : base(view)
				{
					WhenTitle = view.FindViewById<TextView>(Resource.Id.ShowDetails_Calendar_Item_Title);
					EpisodeTitle = view.FindViewById<TextView>(Resource.Id.ShowDetails_Calendar_Item_EpisodeName);
					AirInfos = view.FindViewById<TextView>(Resource.Id.ShowDetails_Calendar_Item_Infos);
					InHowManyDaysText = view.FindViewById<TextView>(Resource.Id.ShowDetails_Calendar_Item_UntilDate);
				}
			}
		}
	}
}
