/*
 * Matches PersonalRecommendation objects by Id alone, ignoring case, so one with Id "R1" equals
 * one with "r1" even if their other fields differ.
 */
using System;
using System.Collections.Generic;

using MIROVIA.Domain;

namespace MIROVIA.DataAccess.Infra
{
    public class PersonalRecommendationEqualityComparer : IEqualityComparer<PersonalRecommendation>
    {
        public bool Equals(PersonalRecommendation c, PersonalRecommendation e)
        {
            return string.Equals(c.Id, e.Id, StringComparison.OrdinalIgnoreCase);
        }

        public int GetHashCode(PersonalRecommendation c)
        {
            // Uses the same ordinal case-insensitive rule as Equals, keeping hash codes consistent
            // with equality.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(c.Id);
        }

        public static readonly PersonalRecommendationEqualityComparer Instance = new PersonalRecommendationEqualityComparer();
    }
}
