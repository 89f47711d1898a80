/*
 * Theme option whose IsSelected writes go through the base view model's SetProperty; IsWhiteTheme
 * has an internal setter, so only code in this assembly can change it.
 */
namespace MIROVIA.Core.ViewModels.Settings {

	public class AvailableTheme : Infra.BaseViewModel {
		bool _isSelected;

		public bool IsSelected {
			get { return _isSelected; }
			set { SetProperty(ref _isSelected, value); }
		}

		public bool IsWhiteTheme { get; internal set; }
		public string Name { get; set; }
	}
}
