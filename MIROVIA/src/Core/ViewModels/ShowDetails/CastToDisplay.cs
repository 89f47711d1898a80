using System;
using System.Globalization;
using MIROVIA.Domain;
using MIROVIA.i18n;

namespace MIROVIA.Core.ViewModels.ShowDetails
{
    /// <summary>
    /// One cast, crew or creator row. The age is counted up to the death date for a person who
    /// died, and up to today otherwise.
    /// </summary>
    public class CastToDisplay
    {
        public CastToDisplay(ShowPeople people)
        {
            ShowPeople = people;

            DisplayableAge = ComputeDisplayableAge(people?.Birthday, people?.Death);
        }

        public ShowPeople ShowPeople { get; }

        /// <summary>
        /// "[x years old]", or the unknown-age text when the birthday is missing or does not parse.
        /// </summary>
        public string DisplayableAge { get; }

        private static string ComputeDisplayableAge(string birthday, string death)
        {
            var age = ComputeAge(birthday, death);

            return age.HasValue ? string.Format(Translations.Cast_Code_Years, age.Value) : Translations.Cast_Code_UnknowAge;
        }

        /// <summary>
        /// Age in full years from a birthday to the death date, or to today when there is none;
        /// null when the birthday is missing, does not parse, or lies in the future.
        /// </summary>
        internal static int? ComputeAge(string birthday, string death)
        {
            if (!DateTime.TryParse(birthday, CultureInfo.InvariantCulture, DateTimeStyles.None, out var birthDate))
            {
                return null;
            }

            var endDate = DateTime.TryParse(death, CultureInfo.InvariantCulture, DateTimeStyles.None, out var deathDate)
                ? deathDate
                : DateTime.Today;

            var age = endDate.Year - birthDate.Year;
            // One year less while the birthday of the end year is still to come.
            if (endDate < birthDate.AddYears(age))
            {
                age--;
            }

            return age < 0 ? null : age;
        }
    }
}
