/*
 * Lists the orders in which comments can be sorted, each with a fixed numeric value.
 */
namespace MIROVIA.Domain.Enums
{
    public enum CommentsSorting
    {
        Newest = 0,
        Oldest = 1,
        Likes = 2,
        Replies = 3
    }
}
