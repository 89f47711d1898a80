/*
 * Applies an AvailableLanguages choice as the app language.
 */
using MIROVIA.Domain;

namespace MIROVIA.Core.Infra
{
    public interface ILanguageSetterService
    {
        void SetLanguage(AvailableLanguages toSet);
    }
}
