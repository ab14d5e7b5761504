/*
 * Wraps a Java object that implements the occlusion interface so managed code can read its three
 * getters through JNI, and supplies the static callbacks used when Java calls those getters on a
 * managed implementation. The constructor validates the handle and keeps the object's runtime
 * class as a global reference. Each property looks up its method ID against that class on first
 * use, caches it in an instance field, and calls it on Handle. Each Get...Handler creates its
 * delegate once and then reuses it; that delegate's n_ method finds the managed peer and reads the
 * matching property.
 */
using Android.Runtime;
using System;
using System.Collections;
using Java.Lang;

namespace Com.Caldetra.Datamodel {
	[Register ("com/caldetra/datamodel/CaldeTraOcclusion", DoNotGenerateAcw=true)]
	internal partial class IUXCamOcclusionInvoker : Java.Lang.Object, IUXCamOcclusion {

		/// <summary>
		/// Global reference to the wrapped object's concrete class. It is set in the constructor
		/// and released in Dispose, and the method IDs are resolved against it rather than against
		/// the interface class.
		/// </summary>
		IntPtr class_ref;

		static Delegate cb_getExcludeMentionedScreens;
		IntPtr id_getExcludeMentionedScreens;

		static Delegate cb_isWithoutGesture;
		IntPtr id_isWithoutGesture;

		static Delegate cb_getScreens;
		IntPtr id_getScreens;


		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		public static new IUXCamOcclusion GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return GetObject<IUXCamOcclusion>(handle, transfer);
		}

		/// <summary>
		/// Runs before the base constructor takes the handle. A handle of the wrong Java type
		/// therefore throws InvalidCastException, naming both classes, before any peer exists.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.caldetra.datamodel.CaldeTraOcclusion"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			// Resetting to zero after deletion lets a repeated Dispose skip the delete.
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public IUXCamOcclusionInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// GetObjectClass returns a local reference that is valid only for the current JNI
			// call, so it is promoted to a global one and the local one is freed at once.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		static Delegate GetGetExcludeMentionedScreensHandler ()
		{
			if (cb_getExcludeMentionedScreens == null)
				cb_getExcludeMentionedScreens = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_GetExcludeMentionedScreens);
			return cb_getExcludeMentionedScreens;
		}

		static bool n_GetExcludeMentionedScreens (IntPtr jnienv, IntPtr native__this)
		{
			var __this = GetObject<Com.Caldetra.Datamodel.IUXCamOcclusion> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.ExcludeMentionedScreens;
		}

		public bool ExcludeMentionedScreens {
			get {
				// Zero means the ID has not been looked up yet; "()Z" is the JNI signature for no
				// arguments and a boolean result.
				if (id_getExcludeMentionedScreens == IntPtr.Zero)
					id_getExcludeMentionedScreens = JNIEnv.GetMethodID (class_ref, "getExcludeMentionedScreens", "()Z");
				return JNIEnv.CallBooleanMethod (Handle, id_getExcludeMentionedScreens);
			}
		}

		static Delegate GetIsWithoutGestureHandler ()
		{
			if (cb_isWithoutGesture == null)
				cb_isWithoutGesture = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsWithoutGesture);
			return cb_isWithoutGesture;
		}

		static bool n_IsWithoutGesture (IntPtr jnienv, IntPtr native__this)
		{
			var __this = GetObject<Com.Caldetra.Datamodel.IUXCamOcclusion> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsWithoutGesture;
		}

		public bool IsWithoutGesture {
			get {
				if (id_isWithoutGesture == IntPtr.Zero)
					id_isWithoutGesture = JNIEnv.GetMethodID (class_ref, "isWithoutGesture", "()Z");
				return JNIEnv.CallBooleanMethod (Handle, id_isWithoutGesture);
			}
		}

		static Delegate GetGetScreensHandler ()
		{
			if (cb_getScreens == null)
				cb_getScreens = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetScreens);
			return cb_getScreens;
		}

		static IntPtr n_GetScreens (IntPtr jnienv, IntPtr native__this)
		{
			var __this = GetObject<Com.Caldetra.Datamodel.IUXCamOcclusion> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JavaList.ToLocalJniHandle (__this.Screens);
		}

		public System.Collections.IList Screens {
			get {
				if (id_getScreens == IntPtr.Zero)
					id_getScreens = JNIEnv.GetMethodID (class_ref, "getScreens", "()Ljava/util/List;");
				// TransferLocalRef gives the list wrapper ownership of the local reference
				// returned by getScreens.
				return JavaList.FromJniHandle (JNIEnv.CallObjectMethod (Handle, id_getScreens), JniHandleOwnership.TransferLocalRef);
			}
		}

	}
}
