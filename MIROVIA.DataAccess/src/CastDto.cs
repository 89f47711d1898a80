/*
 * Turns one cast entry into a guest ShowPeople record for a show, with a character name taken from
 * the non-blank entries of the characters list, joined by commas, or else from the single
 * character field.
 */
using System.Linq;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;

namespace MIROVIA.DataAccess
{
    public class CastDto
    {
        public string character { get; set; }

        public string[] characters { get; set; }

        public Person person { get; set; }

        public ShowPeople ToShowPeople(string showId)
        {
            var people = person.CreateShowPeopleWithPersonValues(showId, ShowPeopleType.Guest);

            if (characters != null)
            {
                // Blank names are dropped and the property itself is overwritten, so ["Alice", "
                // ", "Bob"] becomes ["Alice", "Bob"].
                characters = characters.Where(f => !string.IsNullOrWhiteSpace(f)).ToArray();
            }

            // If the list was null or held only blanks, the single character value is used, which
            // may itself be null.
            if (characters == null || characters.Any() == false)
            {
                people.CharacterName = character;
            }
            else
            {
                // Example: ["Alice", "Bob"] gives "Alice, Bob".
                people.CharacterName = string.Join(", ", characters);
            }

            return people;
        }
    }
}
