/*
 * Holds one creator's name, used as an element of a show-details creator list.
 */
namespace MIROVIA.DataAccess
{
    public class Created_By
    {
        public string name { get; set; }
    }
}
