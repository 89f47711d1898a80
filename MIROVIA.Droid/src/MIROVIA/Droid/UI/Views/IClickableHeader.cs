namespace MIROVIA.Droid.UI.Views
{
    /// <summary>
    /// A view holder of a sticky group header that reacts to a tap, also when the tap lands on the
    /// copy of the header drawn on top of the list.
    /// </summary>
    public interface IClickableHeader
    {
        void HeaderClick();
    }
}
