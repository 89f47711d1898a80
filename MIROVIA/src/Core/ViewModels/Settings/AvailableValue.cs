/*
 * Generic value-plus-label option; the empty constructor supports object initializers, and the
 * two-argument one chains to it before setting both properties.
 */
namespace MIROVIA.Core.ViewModels.Settings {
	public class AvailableValue<T> {
		public AvailableValue() {
		}

		public AvailableValue(T value, string label) : this() {
			Label = label;
			Value = value;
		}

		public T Value { get; set; }
		public string Label { get; set; }
	}
}
