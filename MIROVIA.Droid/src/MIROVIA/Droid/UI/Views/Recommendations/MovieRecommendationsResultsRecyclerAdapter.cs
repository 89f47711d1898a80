/*
 * Feeds a RecyclerView with the movie suggestions of a MoviesRecommendationsDatasource, followed
 * by a single footer row. The adapter keeps a list copy of the source as it last saw it. Each
 * CollectionChanged of the source is diffed against that copy with DiffUtil, so the list gets
 * item-level updates instead of a full refresh. Item rows and the footer share
 * RecommendationResultViewHolder, told apart by the view type from GetItemViewType and by the
 * holder's IsFooter flag.
 */
using System;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using System.Collections.Generic;
using System.Linq;
using MIROVIA.Common;
using MIROVIA.Core.ViewModels.Recommendations;
using Object = Java.Lang.Object;

namespace MIROVIA.Droid.UI.Views.Recommendations {
	public class MovieRecommendationsResultsRecyclerAdapter : RecyclerView.Adapter {
		private const int ViewTypeItem = 0;
		private const int ViewTypeFooter = 2;

		private readonly MoviesRecommendationsDatasource _data;

		private List<MIROVIA.Core.ViewModels.MovieDetails.MovieSuggestion> _originalData;

		/// <summary>
		/// With null data the constructor leaves every field null, and the adapter then shows only
		/// the footer row, which binding skips.
		/// </summary>
		public MovieRecommendationsResultsRecyclerAdapter(MoviesRecommendationsDatasource data) {
			if (data == null)
				return;
			_originalData = data.ToList();
			_data = data;
			data.CollectionChanged += (_, e) => OnCollectionChanged();
		}

		private void OnCollectionChanged() {
			// The snapshot is replaced only after the diff is computed, so the next change is
			// compared against what the list now shows.
			var diff = DiffUtil.CalculateDiff(new SugestionsDiffCallback<MIROVIA.Core.ViewModels.MovieDetails.MovieSuggestion>(_originalData, _data));
			_originalData = _data.ToList();
			diff.DispatchUpdatesTo(this);
		}

		public override int ItemCount {
			get { 
				
				if(_data == null)
					return 1;
				
				// One extra row for the footer: with 3 suggestions the count is 4, and position 3
				// is the footer.
				return _data.Count + 1;
			}
		}

		public override int GetItemViewType(int position) {
			if (_data == null || position == _data.Count)
				return ViewTypeFooter;

			return ViewTypeItem;
		}

		

		public override void OnViewDetachedFromWindow(Object holder) {
			var recommendation = ((RecommendationResultViewHolder)holder);
			recommendation.Item = null;
			base.OnViewDetachedFromWindow(holder);
		}

		
		public override void OnBindViewHolder (RecyclerView.ViewHolder holder, int position)
		{
			try {
				if (_data == null)
					return;
				
				var suggestionHolder = (RecommendationResultViewHolder) holder;
				if (suggestionHolder.IsFooter) {
					suggestionHolder.UpdateFooterItem();
				}
				else {
					if (position >= _data.Count)
						return;
					var movie = _data[position];
					suggestionHolder.Fill(movie);
				}
			}
			catch (Exception e) {
				ErrorManagementService.RecordExceptionForAnalytic(e, "SearchResultRecyclerAdapter", nameof(OnBindViewHolder));
			}
		}

		

		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) {
			if (viewType == ViewTypeItem) {
				var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.ShowResult_Card, parent, false);
				return new RecommendationResultViewHolder(view);
			}
			else {
				var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.Recommendations_Card_Footer, parent, false);
				return new RecommendationResultViewHolder(view, true, _data);
			}
		}
	}
}
