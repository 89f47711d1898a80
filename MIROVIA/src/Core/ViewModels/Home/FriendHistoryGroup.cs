/*
 * Names a history group from its constructor key and flags it as an ad entry.
 */
using System.Runtime.CompilerServices;
using MIROVIA.DataAccess.Models;

namespace MIROVIA.Core.ViewModels.Home
{
    public class FriendHistoryGroup
    {
        public FriendHistoryGroup(string key)
        {
            Name = key;
        }

        public string Name { get; set; }

        /// <summary>
        /// Computed on each read, so it follows later changes to either flag.
        /// </summary>
        public bool IsAd { get { return IsAdPair || IsAdOdd; } }

        public bool IsAdPair { get; set; } = false;
        public bool IsAdOdd { get; set; } = false;
    }

}
