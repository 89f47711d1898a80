/*
 * Event data carrying a movie's identifier, which can be changed after construction.
 */
using System;

namespace MIROVIA.Core.DataManagement
{
    public class MovieManagementEventArgs : EventArgs
    {
        public MovieManagementEventArgs(string movieId)
        {
            MovieId = movieId;
        }

        public string MovieId { get; set; }
    }
}
