/*
 * Event data naming the show whose watched state WatchedListUpdater reports as changed.
 */
using System;

namespace MIROVIA.DataManagement
{
    public class ShowWatchedInfoChangedArgs : EventArgs
    {
        #region Properties
        
        public string ShowId { get; set; }
        #endregion
    }
}
