/*
 * Event data naming the episode and show whose watched state WatchedListUpdater reports as
 * changed; the episode id can be null.
 */
using System;

namespace MIROVIA.DataManagement
{
    public class EpisodeWatchedInfoChangedArgs : EventArgs
    {
        #region Properties
        
        public string EpisodeId { get; set; }
        public string ShowId { get; set; }
        #endregion
    }
}
