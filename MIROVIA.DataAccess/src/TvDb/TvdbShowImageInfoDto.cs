/*
 * One image entry has a file name plus an average rating and a vote count.
 */
using MIROVIA.Domain;


namespace MIROVIA.DataAccess.TvDb
{
    public class RatingsInfo
    {
        public double average { get; set; }
        public int count { get; set; }
    }
    public class TvdbShowImageInfoDto
    {
        public string fileName { get; set; }
        
        public RatingsInfo ratingsInfo { get; set; }
        
    }
}
