/*
 * Applies the user's chosen language to the .NET cultures and to the Android locale. SetLanguage
 * records the first runtime language once and saves the choice in LocalSettingsService. It then
 * sets the default thread cultures from one code table and the Java default locale from another,
 * and below SDK 25 it also updates the application resources. WrapContext reads the saved choice
 * and, from SDK N on, returns a context whose configuration uses that locale. The two tables
 * differ only for ShouldUsePortugueseDateFormatsButWithIcelandicText, which maps to "is" for .NET
 * but to "pt" for Android.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using AndroidX.Core.Os;
using System.Globalization;
using System.Xml.Serialization;
using MIROVIA.Core.Infra;
using MIROVIA.Domain;
using MIROVIA.Helpers;

namespace MIROVIA.Droid.UI.Services;

/// <summary>
/// ⚠️⚠️⚠️ Warning  : AndroidLanguageSetterService is wrong because we need to set language BEFORE any App startup...
/// we need to "Wrap" the Context in  AndroidRuntimeMiroviaApplication
/// </summary>
public class AndroidLanguageSetterService : ILanguageSetterService
{
    /// <summary>
    /// Set on the first SetLanguage call and not changed afterward, so it keeps the language in
    /// effect before any override; null until then.
    /// </summary>
    public static AvailableLanguages? OriginalCurrentRuntimeLanguage { get; private set; }

    public void SetLanguage(AvailableLanguages toSet)
    {
        // init if null
        if (!AndroidLanguageSetterService.OriginalCurrentRuntimeLanguage.HasValue)
        {
            AndroidLanguageSetterService.OriginalCurrentRuntimeLanguage = LanguageHelper.GetAppCurrentRuntimeLanguage();
        }

        // The choice is saved before the cultures change, and WrapContext later reads it back from
        // here.
        Core.Common.LocalSettingsService.Instance.UI_SelectedLanguage = toSet;

        var language = GetLanguageCodeForRuntime(toSet);


        var nextCultureInfoUI = new System.Globalization.CultureInfo(language);
        var nextCultureInfoCurrentRegion = new System.Globalization.CultureInfo(language);
        // ⚠️⚠️⚠️ Hack to let people override ONLY the language
        if (toSet == AvailableLanguages.ShouldUsePortugueseDateFormatsButWithIcelandicText)
        {
            // Only for this value: the text culture stays "is", and both default cultures take
            // their date and time formats from "pt".
            var cultureInfoUSForDateFormat = new System.Globalization.CultureInfo("pt");
            nextCultureInfoUI.DateTimeFormat = cultureInfoUSForDateFormat.DateTimeFormat;
            nextCultureInfoCurrentRegion.DateTimeFormat = cultureInfoUSForDateFormat.DateTimeFormat;
        }
        // These defaults apply to threads that have not set their own culture.
        CultureInfo.DefaultThreadCurrentUICulture = nextCultureInfoUI;
        CultureInfo.DefaultThreadCurrentCulture = nextCultureInfoCurrentRegion;

        var androidLanguage = GetLanguageCodeForAndroid(toSet);
        var locale = new Java.Util.Locale(androidLanguage);
        Java.Util.Locale.Default = locale;

        // Only below SDK 25 are the application context's resources updated in place. From SDK 25
        // on, only the default locale is set here.
        if ((int)Build.VERSION.SdkInt < 25)
        {
            var config = new Configuration() { Locale = locale };
            var context = global::Android.App.Application.Context;
            context.Resources?.UpdateConfiguration(config, context.Resources.DisplayMetrics);
        }
    }

    private static string GetLanguageCodeForAndroid(AvailableLanguages toSet)
    {
        switch (toSet)
        {
            case AvailableLanguages.French:
                return "fr";
            case AvailableLanguages.Italian:
                return "it";
            case AvailableLanguages.Spanish:
                return "es";
            case AvailableLanguages.Portuguese:
            case AvailableLanguages.ShouldUsePortugueseDateFormatsButWithIcelandicText:
                return "pt";
            // Any value not listed falls through to English, as it does in
            // GetLanguageCodeForRuntime.
            default:
            case AvailableLanguages.English:
                return "en";
        }
    }

    private static string GetLanguageCodeForRuntime(AvailableLanguages toSet)
    {
        switch (toSet)
        {
            case AvailableLanguages.French:
                return "fr";
            case AvailableLanguages.Portuguese:
                return "pt";
            case AvailableLanguages.Spanish:
                return "es";
            case AvailableLanguages.Italian:
                return "it";
            case AvailableLanguages.ShouldUsePortugueseDateFormatsButWithIcelandicText:
                return "is";
            default:
            case AvailableLanguages.English:
                return "en";
        }
    }

    public static Context WrapContext(Context input)
    {
        // Below N (SDK 24) the input context is returned unchanged, as it is when its
        // configuration is null.
        if (Build.VERSION.SdkInt < BuildVersionCodes.N)
        {
            return input;
        }
        else
        {
            var configuration = input.Resources?.Configuration;
            if (configuration == null)
            {
                return input;
            }

            var language = GetLanguageCodeForAndroid(Core.Common.LocalSettingsService.Instance.UI_SelectedLanguage);
            configuration.SetLocale(new Java.Util.Locale(language));

            // Builds a configuration context with the chosen locale and wraps it. The input's own
            // configuration is given the same locale as well.
            var updated = new ContextWrapper(input.CreateConfigurationContext(configuration));

            input.Resources.Configuration.SetLocale(new Java.Util.Locale(language));

            return updated;
        }
    }
}
