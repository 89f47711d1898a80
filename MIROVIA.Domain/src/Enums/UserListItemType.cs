/*
 * Tells whether a user list entry is a show or a movie; UserListItem stores this value.
 */
namespace MIROVIA.Domain.Enums
{
    public enum UserListItemType
    {
        Show,
        Movie
    }
}
