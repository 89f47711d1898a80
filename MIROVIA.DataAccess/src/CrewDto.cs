/*
 * Maps a show's crew, deserialized as one array per department, onto a flat list of ShowPeople for
 * one show. ToShowPeopleList tags each non-null department with its ShowPeopleType and converts
 * its entries through CrewPeople. Person builds the base record, and CrewPeople then fills
 * CharacterName from the job text.
 */
using MIROVIA.Domain;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MIROVIA.DataAccess
{
    public class CrewDto
    {
        /// <summary>
        /// The JSON key contains a space, so it has to be mapped explicitly onto this property.
        /// </summary>
        [JsonProperty("created by")]
        public CrewPeople[] creator { get; set; }

        public CrewPeople[] directing { get; set; }

        public CrewPeople[] production { get; set; }

        public CrewPeople[] writing { get; set; }

        public CrewPeople[] camera { get; set; }

        public CrewPeople[] art { get; set; }

        public CrewPeople[] sound { get; set; }

        public CrewPeople[] costumemakeup { get; set; }

        /// <summary>
        /// Departments are merged in the order written below, so directing entries come last. Union
        /// removes repeats under ShowPeople's default equality. A null or missing department is
        /// skipped, and an all-null DTO yields an empty list.
        /// </summary>
        public List<ShowPeople> ToShowPeopleList(string showId)
        {
            IEnumerable<ShowPeople> showPeoples = new List<ShowPeople>();

            if (creator != null)
            {
                showPeoples = showPeoples.Union(creator.Select(e => e.ToShowPeople(showId, ShowPeopleType.Creator)));
            }
            if (production != null)
            {
                showPeoples = showPeoples.Union(production.Select(e => e.ToShowPeople(showId, ShowPeopleType.Production)));
            }
            if (writing != null)
            {
                showPeoples = showPeoples.Union(writing.Select(e => e.ToShowPeople(showId, ShowPeopleType.Writing)));
            }
            if (camera != null)
            {
                showPeoples = showPeoples.Union(camera.Select(e => e.ToShowPeople(showId, ShowPeopleType.Camera)));
            }
            if (art != null)
            {
                showPeoples = showPeoples.Union(art.Select(e => e.ToShowPeople(showId, ShowPeopleType.Art)));
            }
            if (sound != null)
            {
                showPeoples = showPeoples.Union(sound.Select(e => e.ToShowPeople(showId, ShowPeopleType.Sound)));
            }
            if (costumemakeup != null)
            {
                showPeoples = showPeoples.Union(costumemakeup.Select(e => e.ToShowPeople(showId, ShowPeopleType.Costumemakeup)));
            }
            if (directing != null)
            {
                showPeoples = showPeoples.Union(directing.Select(e => e.ToShowPeople(showId, ShowPeopleType.Direction)));
            }

            // Union is deferred, so every conversion runs only when ToList is called.
            return showPeoples.ToList();
        }
    }

    public class ShowCastIds
    {
        public string trakt { get; set; }

        public string slug { get; set; }

        public string tmdb { get; set; }
    }

    public class Person
    {
        public string name { get; set; }

        public ShowCastIds ids { get; set; }

        public string biography { get; set; }

        public string birthday { get; set; }

        public string death { get; set; }

        public string birthplace { get; set; }

        /// <summary>
        /// Fills in a missing biography on this Person itself, so the placeholder text stays on the
        /// object after the call. ids must be non-null.
        /// </summary>
        internal ShowPeople CreateShowPeopleWithPersonValues(string showId, ShowPeopleType type)
        {
            if (string.IsNullOrEmpty(biography))
            {
                biography = "No biography available";
            }

            return new ShowPeople
            {
                ShowId = showId,
                RealName = name,
                Birthday = birthday,
                Biography = biography,
                Death = death ?? string.Empty,
                Id = showId + "_" + ids.trakt,
                SlugId = showId + "_" + ids.slug,
                TmdbId = ids.tmdb,
                RealTmdbId = ids.tmdb,
                Type = type
            };
        }
    }

    public class CrewPeople
    {
        public string job { get; set; }

        public string[] jobs { get; set; }

        public Person person { get; set; }

        /// <summary>
        /// person must be non-null. A non-empty jobs array takes precedence over job: ["Writer",
        /// "Novel"] gives "Writer, Novel". A null or empty jobs array falls back to job, which may
        /// itself be null.
        /// </summary>
        public ShowPeople ToShowPeople(string showId, ShowPeopleType type)
        {
            var showPeople = person.CreateShowPeopleWithPersonValues(showId, type);

            if (jobs == null || !jobs.Any())
            {
                showPeople.CharacterName = job;
            }
            else
            {
                showPeople.CharacterName = string.Join(", ", jobs);
            }

            return showPeople;
        }
    }
}
