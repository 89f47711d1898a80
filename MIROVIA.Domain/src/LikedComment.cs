/*
 * Records a liked comment using only the members it inherits from ModelBaseWithId.
 */
using SQLite;

namespace MIROVIA.Domain
{
    public class LikedComment : ModelBaseWithId
    {
    }
}
