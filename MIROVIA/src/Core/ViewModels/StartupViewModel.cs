/*
 * Drives the startup screen. It finishes login with an authorization code or enters demo mode,
 * then navigates to the home page.
 */
using System ;
using System.Threading.Tasks;
using MIROVIA.i18n;
using MIROVIA.Core.Infra;
using MIROVIA.DataAccess;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.Login;
using MIROVIA.Helpers.IOC;

namespace MIROVIA.Core.ViewModels
{
    public class StartupViewModel : BaseViewModel
    {
        public StartupViewModel()
        {
        }

        /// <summary>
        /// Returns true after login and navigation succeed. On any failure it shows an error toast
        /// without awaiting it, records the exception for analytics, and returns false. IsLoading
        /// is reset in every case.
        /// </summary>
        public async Task<bool> TryToFinalizeAuthentAsync(string code, string callbackUrlUsed)
        {
            try
            {
                IsLoading = true;
                var query = new LoginQuery(code, callbackUrlUsed);
                await query.ExecuteAsync();
                ServiceLocatorMirovia.NavigationService.NavigateToHomePage();
                return true;
            }
            catch (Exception e)
            {
                // The toast message holds the generic error text followed by the full exception
                // text on a new line.
                ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(e, Translations.Error_GenericText_Part1_Text + Environment.NewLine + e).FireAndForgetSafeAsync(null);
                MIROVIA.Common.ErrorManagementService.RecordExceptionForAnalytic(e, "StartupViewModel", "TryToFinalizeAuthentAsync");
            }
            finally
            {
                IsLoading = false;
            }
            return false;
        }

        public async Task EnterDemoModeAsync()
        {
            ServiceLocatorMirovia.AnalyticsService.SendAction("action", "EnterDemoModeAsync");

            // Demo mode is entered before navigating, so the home page opens already in demo mode.
            await StandardQueryBase.EnterDemoModeAsync();
            ServiceLocatorMirovia.NavigationService.NavigateToHomePage();
        }
    }
}
