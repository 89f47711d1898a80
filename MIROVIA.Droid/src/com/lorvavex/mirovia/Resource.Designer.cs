#pragma warning disable 1591

namespace com.lorvavex.mirovia {
	public class Resource : _Microsoft.Android.Resource.Designer.ResourceConstant {
		public Resource() {
		}
	}
}
