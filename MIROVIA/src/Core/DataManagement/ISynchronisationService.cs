/*
 * Holds two enums that describe the choices for when a full sync runs and the minimum gap between
 * fast syncs.
 */
using Newtonsoft.Json;

namespace MIROVIA.Core.DataManagement
{
    public enum SyncTrigger
    {
        _12Hours,
        _24Hours,
        _48Hours,
        _7Days,
        EveryLaunch,
        _Manually
    }

    public enum MinDelayBetweenFastSync
    {
        _10Minutes,
        _20Minutes,
        _30Minutes,
        _60Minutes,
        _90Minutes,
        /// <summary>
        /// _120Minutes is set to 12 and _180Minutes is reset to 5, so the later members continue
        /// from 6.
        /// </summary>
        _120Minutes = 12,
        _180Minutes = 5,
        _12Hours,
        _24Hours,
        _48Hours,
        _7Days,
        EveryLaunch
    }
}
