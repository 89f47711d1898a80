/*
 * Search panel contract: opened for one media type, closed, reporting when closed.
 */
using System;
using MIROVIA.Domain.Enums;

namespace MIROVIA.Droid.UI.Views.Search
{
    public interface ISearchShowView
    {
        event EventHandler Closed;

        bool IsOpen { get; }

        void Open(MediaItemType mediaItemType);

        void Close();
    }
}
