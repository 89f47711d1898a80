using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Pridalin.Android.CardStackView.Internal {
	/// <summary>
	/// The settings a swipe or rewind animation shares. SwipeAnimationSetting implements it; no
	/// invoker is bound, so a Java object that only implements the interface cannot be wrapped.
	/// </summary>
	[Register ("com/pridalin/android/cardstackview/internal/AnimationSetting", "", "")]
	public interface IAnimationSetting : IJavaObject, IJavaPeerable {

		global::Com.Pridalin.Android.Cardstackview.Direction Direction {
			[Register ("getDirection", "()Lcom/pridalin/android/cardstackview/Direction;", "")] get;
		}

		int Duration {
			[Register ("getDuration", "()I", "")] get;
		}

		global::Android.Views.Animations.IInterpolator Interpolator {
			[Register ("getInterpolator", "()Landroid/view/animation/Interpolator;", "")] get;
		}
	}
}
