/*
 * Combines the cast, guest stars and crew of a show response into one ShowPeople list, skipping
 * any section that is null and returning an empty list if all are null.
 */
using System.Collections.Generic;
using System.Linq;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
    public class GetShowCastResponseDto
    {
        public CastDto[] cast { get; set; }

        public CrewDto crew { get; set; }

        public CastDto[] guest_stars { get; set; }

        public List<ShowPeople> ToShowPeopleList(string showId)
        {
            // Union drops duplicates according to ShowPeople's own equality, so the same person
            // can appear only once even if listed in several sections.
            var datas = new List<ShowPeople>().AsEnumerable();

            if (cast != null)
            {
                datas = datas.Union(cast.Select(e => e.ToShowPeople(showId)));
            }

            if (guest_stars != null)
            {
                datas = datas.Union(guest_stars.Select(g => g.ToShowPeople(showId)));
            }

            if (crew != null)
            {
                datas = datas.Union(crew.ToShowPeopleList(showId));
            }

            return datas.ToList();
        }
    }
}
