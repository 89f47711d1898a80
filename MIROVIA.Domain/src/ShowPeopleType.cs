/*
 * Roles a person can hold on a show, from cast and guest to crew departments.
 */
namespace MIROVIA.Domain
{
    public enum ShowPeopleType
    {
        Cast,
        Production,
        Writing,
        Camera,
        Art,
        Sound,
        Costumemakeup,
        Direction,
        Creator,
        Guest
    }
}
