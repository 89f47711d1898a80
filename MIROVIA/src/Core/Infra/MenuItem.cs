/*
 * Describes one entry of a menu with a display name, an icon given as a number or a name, an
 * optional command and display flags. An entry built with neither icon nor command is treated as a
 * header.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using MIROVIA.MVVM;
namespace MIROVIA.Core.Infra
{
    public class MenuItem
    {
        public MenuItem()
        {

        }

        public MenuItem(string displayName, int icon, System.Action action = null, bool displaySeparatorOnTop = false, bool isBoldItem = false)
        {
            this.DisplayName = displayName;
            this.Icon = icon;
            // The command is created from the action, so an item built through this constructor or
            // the icon-name one has a non-null Command and is never a header.
            this.Command = new RelayCommand(action);
            this.IsDisplayingSeparatorOnTop = displaySeparatorOnTop;
            this.IsBoldItem = isBoldItem;
        }

        /// <summary>
        /// Leaves Icon at zero, IconName unset and Command null, so IsHeader is true.
        /// </summary>
        public MenuItem(string displayName)
        {
            this.DisplayName = displayName;
        }

        public MenuItem(string displayName, string iconName, System.Action action = null)
        {
            this.DisplayName = displayName;
            this.IconName = iconName;
            this.Command = new RelayCommand(action);
        }

        /// <summary>
        /// True only when Icon is zero or negative, IconName is null or empty, and no command was
        /// set.
        /// </summary>
        public bool IsHeader => this.Icon <= 0 && string.IsNullOrEmpty(this.IconName) && this.Command == null;

        public int Icon { get; set; }
        public string IconName { get; set; }
        public string DisplayName { get; set; }
        /// <summary>
        /// Get-only, so the command can be set only by a constructor.
        /// </summary>
        public ICommand Command { get; }
        public bool HilightItem { get; set; }
        public bool IsBoldItem { get; set; }
        public bool IsDisplayingSeparatorOnTop { get; set; }
    }
}
