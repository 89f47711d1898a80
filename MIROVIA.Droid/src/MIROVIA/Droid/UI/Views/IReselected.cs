namespace MIROVIA.Droid.UI.Views
{
    /// <summary>
    /// A home tab that reacts when its bottom-navigation item is tapped again while it is shown.
    /// </summary>
    public interface IReselected
    {
        void Reselect();
    }
}
