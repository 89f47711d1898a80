using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Pridalin.Android.CardStackView.Internal {
	/// <summary>
	/// The layout manager's running state (status, top and target positions, drag offsets), held as Java fields. Only the wrapper is bound: the layout manager exposes what callers need (TopPosition, TopView).
	/// </summary>
	[global::Android.Runtime.RegisterAttribute ("com/pridalin/android/cardstackview/internal/CardStackState", DoNotGenerateAcw=true)]
	public class CardStackState : global::Java.Lang.Object {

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

		protected CardStackState (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static readonly JniPeerMembers _members = new XAPeerMembers ("com/pridalin/android/cardstackview/internal/CardStackState", typeof (CardStackState));
	}
}
