namespace MIROVIA.MVVM.NavigationFramework
{
    /// <summary>How a page was reached: opened anew or come back to.</summary>
    public enum PageNavigationMode
    {
        New,
        Back
    }
}
