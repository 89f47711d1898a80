using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Pridalin.Android.CardStackView.Internal {
	/// <summary>
	/// The layout manager's settings (stack side, visible count, intervals, swipe threshold and method...), held as Java fields. Only the wrapper is bound: the fields are reached through the layout manager's setters.
	/// </summary>
	[global::Android.Runtime.RegisterAttribute ("com/pridalin/android/cardstackview/internal/CardStackSetting", DoNotGenerateAcw=true)]
	public class CardStackSetting : global::Java.Lang.Object {

		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		protected CardStackSetting (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static readonly JniPeerMembers _members = new XAPeerMembers ("com/pridalin/android/cardstackview/internal/CardStackSetting", typeof (CardStackSetting));
	}
}
