/*
 * Maps rows of the ShowInfo table onto just two columns, Id and TmdbId.
 */
using System.Numerics;
using SQLite;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
    [Table("ShowInfo")]
    internal class ShowTmDbIdMapping
    {
        public string Id { get; set; }
        public string TmdbId { get; set; }
    }
}
