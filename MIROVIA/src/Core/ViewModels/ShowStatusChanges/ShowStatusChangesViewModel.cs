/*
 * Loads show status changes through a query and wraps each one in an item view model for display.
 * RefreshAsync first resets the error, loading and empty flags, then fills Items and sets IsEmpty
 * from the result. On failure it records the exception, shows an error toast, navigates back and
 * sets IsInError. IsLoading is cleared in every case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MIROVIA.Common;
using MIROVIA.Core.Infra;
using MIROVIA.DataAccess;
using MIROVIA.Domain;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;

namespace MIROVIA.Core.ViewModels.ShowStatusChanges {
    public class ShowStatusChangesViewModel : BaseViewModel {
        private bool _isInError;
        public bool IsInError { set => SetProperty(ref _isInError, value); }

        private bool _isEmpty;
        public bool IsEmpty {
            get => _isEmpty;
            set => SetProperty(ref _isEmpty, value);
        }

        private List<ShowStatusChangeItemViewModel> _items;
        public List<ShowStatusChangeItemViewModel> Items {
            get => _items;
            set => SetProperty(ref _items, value);
        }

        public async Task RefreshAsync(bool reload = false) {
            try {
                IsInError = false;
                IsLoading = true;
                IsEmpty = false;

                // Passing reload as true makes the query skip its memory cache.
                var query = new GetShowStatusChangesQuery {
                    DisableMemoryCache = reload
                };

                var data = await query.ExecuteAsync();
                Items = data.Select(item => new ShowStatusChangeItemViewModel(item)).ToList();
                IsEmpty = !Items.Any();
            } catch (Exception ex) {
                ErrorManagementService.RecordExceptionForAnalytic(ex, "ListContentViewModel", "InitAsync");
                // The toast is not awaited, so navigation back goes ahead without waiting for it.
                TaskUtilities.FireAndForgetSafeAsync(ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(ex, ""), null);
                ServiceLocatorMirovia.NavigationService.NavigateBack();
                IsInError = true;
            }
            finally {
                IsLoading = false;
            }
        }
    }
}
