/*
 * Holds one collection entry from the server; the movies query reads only movie and the shows
 * query reads only show.
 */
using System;
using MIROVIA.DataAccess.Infra;

namespace MIROVIA.DataAccess
{
    internal class GetCollectedMediaItemResponseDto
    {
        public ItemWithTraktOnlyIds show { get; set; }
        public ItemWithTraktOnlyIds movie { get; set; }
        public DateTime? last_updated_at { get; set; }
        public DateTime? collected_at { get; set; }
    }
}
