using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.MVVM;
using MIROVIA.MVVM.NavigationFramework;

namespace MIROVIA.Core.Infra
{
    public class BaseViewModel : BindableBase
    {
        /// <summary>
        /// Defines if the page the VM is attached to is currently displayed to the user.
        /// This is helpful to stop long running tasks that are ran in the background from any
        /// updating of the UI objects.
        /// </summary>
        public bool IsUserOnPage { get; set; }

        /// <summary>
        /// This cancellation token source will be triggered every time the page is navigated from, and that the navigation is determined to be a back navigation
        /// This allows setting that task on activating the page, and use the cancel token source to cancel the task in that case
        /// </summary>
        protected CancellationTokenSource OnPageCts { get; private set; }

        /// <summary>
        /// The old source is disposed before a new one is made, so each navigation to the page gets
        /// a fresh token.
        /// </summary>
        protected void RefreshOnPageCts()
        {
            OnPageCts?.Dispose();
            OnPageCts = new CancellationTokenSource();
        }

        public void NavigatedBackToo()
        {
            OnNavigatedToAsync(PageNavigationMode.Back, null).FireAndForgetSafeAsync();
        }

        public void Init(Dictionary<string, string> dico = null)
        {
            OnNavigatedToAsync(PageNavigationMode.New, dico).FireAndForgetSafeAsync();
        }

        public void OnNavigatedBack()
        {
            OnNavigatedToAsync(PageNavigationMode.Back, new Dictionary<string, string>()).FireAndForgetSafeAsync();
        }

        private async Task OnNavigatedToAsync(PageNavigationMode args, IDictionary<string, string> context = null)
        {
            // The token is replaced before any awaits, so work started by the override is tied to
            // this visit.
            RefreshOnPageCts();

            // Yielding lets the navigation call return before the override's work begins.
            await Task.Yield();

            await OnNavigatedToCoreAsync(args, context).ConfigureAwait(false);
        }

        protected virtual Task OnNavigatedToCoreAsync(PageNavigationMode navMode, IDictionary<string, string> context) => _fakeTask;
        /// <summary>
        /// A single completed task shared by the default overrides, so no new task is created each
        /// time.
        /// </summary>
        private readonly Task _fakeTask = Task.FromResult(true);

        public Task OnNavigatedFromAsync(PageNavigationMode navMode)
        {
            IsUserOnPage = false;

            // Only back navigation cancels, so pending page work survives forward navigation away
            // from the page; the source is then disposed, and the next navigation to the page
            // replaces it.
            if (OnPageCts != null && !OnPageCts.IsCancellationRequested && navMode == PageNavigationMode.Back)
            {
                OnPageCts.Cancel();
                OnPageCts.Dispose();
            }

            return OnNavigatedFromCoreAsync(navMode);
        }

        protected virtual Task OnNavigatedFromCoreAsync(PageNavigationMode navMode) => _fakeTask;
    }
}
