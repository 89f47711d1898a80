namespace MIROVIA.Droid.UI.Views
{
    /// <summary>
    /// A list cell that can be swiped to run its action; Text is shown under the swiped cell.
    /// </summary>
    public interface ISwipableItem
    {
        bool CanBeActivated { get; }

        string Text { get; }
    }
}
