/*
 * Pairs one social network flag with a display label and a bindable check state, so a check-in
 * screen can list networks and let each one be switched off.
 */
using MIROVIA.Domain;
using MIROVIA.MVVM;

namespace MIROVIA.Core.ViewModels.Checkin
{
    public class AvailableSocialNetwork : BindableBase
    {
        bool _isChecked;

        public AvailableSocialNetwork()
        {

        }

        public AvailableSocialNetwork(UserSocialNetwork value, string label)
        {
            Value = value;
            Label = label;
            // New entries start checked.
            IsChecked = true;
        }

        public UserSocialNetwork Value { get; set; }

        public string Label { get; set; }

        public bool IsChecked
        {
            get => _isChecked;
            set => SetProperty(ref _isChecked, value);
        }
    }
}
