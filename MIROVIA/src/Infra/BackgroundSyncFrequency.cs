/*
 * Lists background sync intervals, where _6Hours comes last with value 7 instead of in time order.
 */
namespace MIROVIA.Infra
{
    public enum BackgroundSyncFrequency
    {
        _15Minutes,
        _30Minutes,
        _1Hour,
        _2Hours,
        _4Hours,
        _12Hours,
        _24Hours,
        _6Hours
    }
}
