/*
 * Maps onto the ShowInfo table and adds translated overview, translated title and language
 * properties to a full ShowInfo.
 */
using SQLite;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
    [Table("ShowInfo")]
    internal class ShowInfoTranslated : ShowInfo
    {
       
        public string OverviewTranslated { get; set; }
        public string TitleTranslated { get; set; }

        public string Language { get; set; }
    }
}
