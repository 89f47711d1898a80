/*
 * Font option whose IsSelected writes go through the base view model's SetProperty, while Name and
 * FontPath are plain auto-properties.
 */
namespace MIROVIA.Core.ViewModels.Settings {
	public class AvailableFont : Infra.BaseViewModel {
		bool _isSelected;
		public bool IsSelected {
			get { return _isSelected; }
			set { SetProperty(ref _isSelected, value); }
		}

		public string Name { get; set; }
		public string FontPath { get; set; }
	}
}
