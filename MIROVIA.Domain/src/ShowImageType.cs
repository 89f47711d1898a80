/*
 * Kinds of show and movie artwork. The explicit values from 0 to 20 keep a stored ShowImage.Type
 * stable, and None = 0 is the value of an unset field.
 */
namespace MIROVIA.Domain
{
    public enum ShowImageType
    {
        None = 0,
        ClearArt = 1,
        TvBanner = 2,
        Character = 3,
        TvPoster = 4,
        ShowBackground = 5,
        SeasonPoster = 6,
        SeasonBanner = 7,
        TvThumb = 8,
        Logo = 9,
        Episode = 10,
        Wide = 11,
        Screenshot = 12,
        PosterHigh = 13,
        PosterSmall = 14,
        MoviePoster = 15,
        MovieBackground = 16,
        MovieLogo = 17,
        MovieBanner = 18,
        MovieThumb = 19,
        MovieArt = 20
    }
}
