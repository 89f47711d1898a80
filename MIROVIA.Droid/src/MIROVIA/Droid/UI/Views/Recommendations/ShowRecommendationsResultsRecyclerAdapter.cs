/*
 * Feeds a RecyclerView with show suggestions from an observable datasource and adds one footer row
 * after them. The constructor copies the datasource's contents and subscribes to its change
 * events. On each change, that copy is diffed against the current list so only the changed rows
 * are redrawn, and then the copy is renewed. The view type decides whether a holder is built as an
 * item or as the footer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Views;

using AndroidX.RecyclerView.Widget;

using MIROVIA.Common;
using MIROVIA.Core.ViewModels.Home;
using MIROVIA.Core.ViewModels.Recommendations;
using Java.Lang;

namespace MIROVIA.Droid.UI.Views.Recommendations
{
    public class ShowRecommendationsResultsRecyclerAdapter : RecyclerView.Adapter
    {
        const int ViewTypeItem = 0;
        const int ViewTypeFooter = 2;
        private readonly ShowsRecommendationsDatasource _data;
        /// <summary>
        /// Copy of the datasource as of the last change, used as the old list when diffing.
        /// </summary>
        private List<ShowSuggestion> _originalData;
        public ShowRecommendationsResultsRecyclerAdapter(ShowsRecommendationsDatasource data)
        {
            // With null data both fields stay null, so the list shows only the footer row.
            if (data == null)
            {
                return;
            }
            _originalData = data.ToList();
            _data = data;
            data.CollectionChanged += (_,e) => OnCollectionChanged();
        }

        private void OnCollectionChanged()
        {
            var diffRes = DiffUtil.CalculateDiff(new SugestionsDiffCallback<ShowSuggestion>(_originalData,_data));
            // The copy is renewed before dispatching so the next change is diffed against what is
            // now on screen.
            _originalData = _data.ToList();
            diffRes.DispatchUpdatesTo(this);
        }

        public override int ItemCount
        {
            // Adds one row for the footer: 3 suggestions give 4 rows, and null data gives 1.
            get { return _data?.Count + 1 ?? 1; }
        }

        public override int GetItemViewType(int position)
        {
            // A position equal to Count is the slot after the last item, e.g. position 3 when
            // there are 3 items.
            if(_data is null || position == _data.Count)
                return ViewTypeFooter;
            return ViewTypeItem;
        }

        public override void OnViewDetachedFromWindow(Java.Lang.Object holder)
        {
            ((RecommendationResultViewHolder)holder).Item = null;
            base.OnViewDetachedFromWindow(holder);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {

            try
            {
                if (_data == null)
                {
                    return;
                }

                var itemHolder = (RecommendationResultViewHolder)holder;
                if (itemHolder.IsFooter)
                {
                    itemHolder.UpdateFooterItem();
                    return;
                }

                // Positions with no matching suggestion are left unbound.
                if (position >= _data.Count)
                {
                    return;
                }

                var item = _data[position];
                itemHolder.Fill(item);
            }
            catch (System.Exception e)
            {
                // Binding failures are recorded for analytics instead of being thrown.
                ErrorManagementService.RecordExceptionForAnalytic(e, "SearchResultRecyclerAdapter", "OnBindViewHolder");
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == ViewTypeItem)
            {
                return new RecommendationResultViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.RecommendationYadio, parent, false), false, null);
            }
            else
            {
              
              // Only the footer holder is flagged as a footer and given the datasource.
              return new RecommendationResultViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.SearchResultCardLoader, parent, false), true, _data);
            }
        }
    }
}
