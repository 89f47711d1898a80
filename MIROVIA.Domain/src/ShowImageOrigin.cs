/*
 * Sources an image can come from, with explicit values 0 to 2.
 */
namespace MIROVIA.Domain
{
    public enum ShowImageOrigin
    {
        FanArt =0,
        TmDb=1,
        TvDb=2
    }
}
