using System.Collections.Generic;
using AndroidX.RecyclerView.Widget;
using MIROVIA.Core.Infra;

namespace MIROVIA.Droid.UI.Views.Recommendations
{
    /// <summary>
    /// Compares the suggestions shown before a change of the datasource with the ones it holds
    /// now: the same id is the same item, the same instance is the same content.
    /// </summary>
    public class SugestionsDiffCallback<T> : DiffUtil.Callback where T : SuggestionItemBase
    {
        private readonly IList<T> _oldList;
        private readonly IList<T> _newList;

        public SugestionsDiffCallback(IList<T> oldList, IList<T> newList)
        {
            _oldList = oldList;
            _newList = newList;
        }

        public override int OldListSize => _oldList?.Count ?? 0;

        public override int NewListSize => _newList?.Count ?? 0;

        public override bool AreItemsTheSame(int oldItemPosition, int newItemPosition)
        {
            var oldItem = _oldList[oldItemPosition];
            var newItem = _newList[newItemPosition];

            if (oldItem == null || newItem == null)
            {
                return ReferenceEquals(oldItem, newItem);
            }

            return oldItem.Id == newItem.Id && oldItem.MediaItemType == newItem.MediaItemType;
        }

        public override bool AreContentsTheSame(int oldItemPosition, int newItemPosition)
        {
            return ReferenceEquals(_oldList[oldItemPosition], _newList[newItemPosition]);
        }
    }
}
