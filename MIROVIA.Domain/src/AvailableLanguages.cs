namespace MIROVIA.Domain
{
    /// <summary>
    /// Languages of the app's text and of the shows' data; stored by number.
    /// </summary>
    public enum AvailableLanguages
    {
        English = 0,
        French = 1,
        Spanish = 2,
        Portuguese = 3,
        Brazil = 4,
        Italian = 5,
        Russian = 6,
        Greek = 7,
        Polish = 8,
        German = 9,
        Hebrew = 10,
        Dutch = 11,
        ShouldUsePortugueseDateFormatsButWithIcelandicText = 12,
        none = 13
    }
}
