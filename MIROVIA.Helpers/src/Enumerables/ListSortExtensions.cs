using System;
using System.Collections.ObjectModel;

namespace MIROVIA.Enumerables
{
    public static class ListSortExtensions
    {
        /// <summary>
        /// Sorts in place with Move, so an observer sees each item move instead of a reset.
        /// </summary>
        public static void BubbleSort<T>(this ObservableCollection<T> list) where T : IComparable<T>
        {
            for (var i = list.Count - 1; i > 0; i--)
            {
                for (var j = 0; j < i; j++)
                {
                    if (list[j].CompareTo(list[j + 1]) > 0)
                        list.Move(j, j + 1);
                }
            }
        }
    }
}
