/*
 * Turns one person credit into display-ready labels and visibility flags, all computed once in the
 * constructor. The episode label, the character (or crew) label and the line budget for the
 * character name are filled in there and never recomputed after Person changes.
 */
using MIROVIA.DataAccess.People;
using MIROVIA.i18n;

namespace MIROVIA.Core.ViewModels.People
{
    public class CreditToDisplay
    {
        public CreditToDisplay(TmdbPerson p)
        {
            Person = p;

            // The character name starts with four lines and loses one each when the episode label
            // shows and when NameToDisplay is empty; for example, episode_count 3 with no display
            // name leaves 2.
            MaxCharacterNameLines = 4;

            if (Person.episode_count > 0)
            {
                // A count above one uses the plural format and exactly one uses the singular; zero
                // or a negative count skips the label entirely.
                EpisodeNumberLabel = string.Format(
                    Person.episode_count > 1
                        ? Translations.People_Code_ActingInXEpisodePlural
                        : Translations.People_Code_ActingInXEpisodeSingle, Person.episode_count);
                DisplayEpisodeNumber = true;

                MaxCharacterNameLines--;
            }

            if (!string.IsNullOrEmpty(Person.character))
            {
                CharacterNameLabel = string.Format(Translations.People_Code_ActingAsFormat, Person.character);
                DisplayCharacterName = true;
            }

            // Movie credits with no character fall back to crew info; the three checks exclude
            // each other, so department "Directing" and job "Director" give "Directing -
            // Director", and both empty leaves the label hidden.
            if (Person.IsMovie && string.IsNullOrEmpty(CharacterNameLabel))
            {
                if (string.IsNullOrEmpty(Person.job) && !string.IsNullOrEmpty(Person.department))
                {
                    CharacterNameLabel = Person.department;
                    DisplayCharacterName = true;
                }

                if (!string.IsNullOrEmpty(Person.job) && string.IsNullOrEmpty(Person.department) )
                {
                    CharacterNameLabel = Person.job;
                    DisplayCharacterName = true;
                }

                if (!string.IsNullOrEmpty(Person.job) && !string.IsNullOrEmpty(Person.department))
                {
                    CharacterNameLabel = Person.department + " - "+ Person.job;
                    DisplayCharacterName = true;
                }
            }

            if (string.IsNullOrEmpty(Person.NameToDisplay))
            {
                MaxCharacterNameLines--;
            }
        }

        public bool DisplayReleaseYear => Person != null && Person.ReleaseYear > 0;
        public bool DisplayCharacterName { get; set; }
        public bool DisplayEpisodeNumber { get; set; }

        public string CharacterNameLabel { get; set; }

        public string EpisodeNumberLabel { get; set; }

        public TmdbPerson Person { get; set; }

        public int MaxCharacterNameLines { get; set; }
    }
}
