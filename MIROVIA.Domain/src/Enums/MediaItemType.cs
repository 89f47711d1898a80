/*
 * Tells shows, movies and episodes apart. The values are implicit (0, 1, 2), so reordering the
 * members changes them.
 */
namespace MIROVIA.Domain.Enums
{
    public enum MediaItemType
    {
        Show,
        Movie,
        Episode
    }
}
