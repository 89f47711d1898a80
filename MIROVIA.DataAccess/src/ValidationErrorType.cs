/*
 * Kinds of validation failure: text that is not in English, text with fewer than five words, or a
 * value that is not unique.
 */
namespace MIROVIA.DataAccess
{
    public enum ValidationErrorType
    {
        MustBeInEnglish,
        FiveWordsAtLeast,
        NotUnique
    }
}
