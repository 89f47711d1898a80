/*
 * Colour option whose IsSelected writes go through the base view model's SetProperty, while
 * ColorHexa is a plain auto-property.
 */
namespace MIROVIA.Core.ViewModels.Settings {
	public class AvailableColor : Infra.BaseViewModel {
		bool _isSelected;
		public bool IsSelected {
			get { return _isSelected; }
			set { SetProperty(ref _isSelected, value); }
		}

		public string ColorHexa { get; set; }
	}
}
