/*
 * Lists the byte-backed categories an item can be hidden from, numbered from 1, so zero matches no
 * named value.
 */
namespace MIROVIA.DataAccess
{
    public enum HiddenItemType : byte
    {
        ProgressWatched = 1,
        ProgressCollected = 2,
        Recommandations = 3,
        Calendar = 4,
        Local = 5
    }
}
