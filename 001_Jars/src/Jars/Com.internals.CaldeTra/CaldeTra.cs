/*
 * Binds a Java listener interface with two callbacks, one for failure carrying a string and one
 * for success, so C# and Java code can each call the other's implementation. The invoker class
 * wraps a Java object that implements the listener: managed calls to it look up JNI method IDs on
 * the object's class and call into Java. Java calls to a managed implementation go through the
 * static handler getters named in the Register attributes; they build cached delegates that turn
 * JNI handles back into managed objects and values. The implementor class is a managed object
 * registered as a Java class, and it forwards each callback to C# event handlers together with a
 * stored sender.
 */
using System;
using System.Text;
using Android.Runtime;
using Java.Lang;
namespace Com.internals.CaldeTra
{
    //Interface Starts
    [global::Android.Runtime.Register("com/caldetra/OnVerificationListener", DoNotGenerateAcw = true)]
    public interface IOnVerificationListener:global::Android.Runtime.IJavaObject {

        /// <summary>
        /// The signature means one java.lang.String parameter and a void return; the third part
        /// names the invoker's static getter that supplies the native callback for this method.
        /// </summary>
        [Android.Runtime.Register("onVerificationFailed", "(Ljava/lang/String;)V", "GetOnVerificationFailed_Ljava_lang_String_Handler:Com.internals.CaldeTra.IOnVerificationListenerInvoker, CaldeTra")]
        void OnVerificationFailed(string? p0);

        [Android.Runtime.Register("onVerificationSuccess", "()V", "GetOnVerificationSuccessHandler:Com.internals.CaldeTra.IOnVerificationListenerInvoker, CaldeTra")]
        void OnVerificationSuccess();
    }

    [global::Android.Runtime.Register ("com/caldetra/OnVerificationListener", DoNotGenerateAcw=true)]
    internal class IOnVerificationListenerInvoker : global::Java.Lang.Object, global::Com.internals.CaldeTra.IOnVerificationListener {
        /// <summary>
        /// The peer members are shared by every instance, and java_class_ref is read from them so
        /// Validate can check handles before any instance exists.
        /// </summary>
        static readonly Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/caldetra/OnVerificationListener", typeof (IOnVerificationListenerInvoker));

        static IntPtr java_class_ref {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        /// <summary>
        /// This holds a global reference to the wrapped object's actual runtime class; method IDs
        /// are looked up on it, and Dispose releases it.
        /// </summary>
        global::System.IntPtr class_ref;
        public new static IOnVerificationListener? GetObject (IntPtr handle, JniHandleOwnership transfer) => global::Java.Lang.Object.GetObject<IOnVerificationListener> (handle, transfer);

        /// <summary>
        /// Validate runs inside the base constructor call, so a handle of the wrong Java type
        /// throws InvalidCastException before the wrapper takes it over.
        /// </summary>
        static IntPtr Validate (IntPtr handle)
        {
            if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
                throw new InvalidCastException ($"Unable to convert instance of type '{JNIEnv.GetClassNameFromInstance (handle)}' to type 'com.caldetra.OnVerificationListener'.");
            return handle;
        }

        protected override void Dispose (bool disposing)
        {
            if (this.class_ref != IntPtr.Zero)
                JNIEnv.DeleteGlobalRef (this.class_ref);
            // Zeroing the field after deleting means a second Dispose skips the delete instead of
            // freeing the same global reference twice.
            this.class_ref = IntPtr.Zero;
            base.Dispose (disposing);
        }

        public override global::Java.Interop.JniPeerMembers JniPeerMembers {
            get { return _members; }
        }

        protected override IntPtr ThresholdClass {
            get { return class_ref; }
        }

        protected override global::System.Type ThresholdType {
            get { return _members.ManagedPeerType; }
        }

        public IOnVerificationListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// GetObjectClass returns a local reference that is valid only in the current JNI
			// frame, so it is promoted to a global reference and the local one is freed.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		static Delegate? cb_onVerificationFailed_Ljava_lang_String_;
#pragma warning disable 0169
		/// <summary>
		/// The delegate is built on the first request and then reused, and warning 0169 is silenced
		/// because these members are reached only by name through the Register attribute string.
		/// </summary>
		static Delegate GetOnVerificationFailed_Ljava_lang_String_Handler ()
		{
			if (cb_onVerificationFailed_Ljava_lang_String_ == null)
				cb_onVerificationFailed_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnVerificationFailed_Ljava_lang_String_);
			return cb_onVerificationFailed_Ljava_lang_String_;
		}

		static void n_OnVerificationFailed_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			// DoNotTransfer leaves ownership of both incoming references with the Java caller; a
			// null Java string comes through as a null p0.
			var __this = global::Java.Lang.Object.GetObject<global::Com.internals.CaldeTra.IOnVerificationListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			string? p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnVerificationFailed (p0);
		}
#pragma warning restore 0169

		IntPtr id_onVerificationFailed_Ljava_lang_String_;
		public unsafe void OnVerificationFailed (string? p0)
		{
			// The method ID is looked up once per invoker and cached, because a zero field means
			// it has not been fetched yet.
			if (id_onVerificationFailed_Ljava_lang_String_ == IntPtr.Zero)
				id_onVerificationFailed_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "onVerificationFailed", "(Ljava/lang/String;)V");
			// NewString makes a local Java string reference, which is passed as the single JValue
			// argument and deleted after the call so local references do not pile up.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_p0);
			JNIEnv.CallVoidMethod (Handle, id_onVerificationFailed_Ljava_lang_String_, __args);
			JNIEnv.DeleteLocalRef (native_p0);
		}

		static Delegate? cb_onVerificationSuccess;
#pragma warning disable 0169
		static Delegate GetOnVerificationSuccessHandler ()
		{
			if (cb_onVerificationSuccess == null)
				cb_onVerificationSuccess = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnVerificationSuccess);
			return cb_onVerificationSuccess;
		}

		static void n_OnVerificationSuccess (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.internals.CaldeTra.IOnVerificationListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.OnVerificationSuccess ();
		}
#pragma warning restore 0169

		IntPtr id_onVerificationSuccess;
		public void OnVerificationSuccess ()
		{
			if (id_onVerificationSuccess == IntPtr.Zero)
				id_onVerificationSuccess = JNIEnv.GetMethodID (class_ref, "onVerificationSuccess", "()V");
			JNIEnv.CallVoidMethod (Handle, id_onVerificationSuccess);
		}

	}
    //Interface Ends

    //Events Starts
    public class VerificationFailedEventArgs : EventArgs
    {
        string p0;
        public string P0 { get { return p0; } }
        public VerificationFailedEventArgs(string p0)
        {
            // P0 carries the failure string passed from Java to OnVerificationFailed.
            this.p0 = p0;
        }
    }

    //Events Ends

    //Impleme starts
    [global::Android.Runtime.Register("mono/com/caldetra/OnVerificationListenerImplementor")]
    internal sealed class IOnVerificationListenerImplementor : Java.Lang.Object, IOnVerificationListener
    {
        /// <summary>
        /// Every callback passes this object to the handlers as the event sender.
        /// </summary>
        private object sender;

        public EventHandler<VerificationFailedEventArgs> OnVerificationFailedHandler;

        public EventHandler OnVerificationSuccessHandler;

        /// <summary>
        /// StartCreateInstance creates the Java peer of the registered class, TransferLocalRef
        /// gives this object ownership of that reference, and FinishCreateInstance then runs the
        /// Java no-argument constructor.
        /// </summary>
        public IOnVerificationListenerImplementor(object sender) : base(JNIEnv.StartCreateInstance("mono/com/caldetra/OnVerificationListenerImplementor", "()V", Array.Empty<JValue>()), JniHandleOwnership.TransferLocalRef) 
{ 
    JNIEnv.FinishCreateInstance(Handle, "()V");
this.sender = sender;
            }

        #region IOnVerificationListenerImplementor

        public void OnVerificationFailed(string? p0)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot cause a call on null.
            var __h = OnVerificationFailedHandler;
            if (__h != null)
                __h (sender, new VerificationFailedEventArgs(p0));
        }

        public void OnVerificationSuccess()
        {
            var __h = OnVerificationSuccessHandler;
            if (__h != null)
                __h (sender, new EventArgs());
        }

        #endregion

        /// <summary>
        /// This returns true only when both handler fields are null, meaning no subscriber is left
        /// for either callback.
        /// </summary>
        internal static bool __IsEmpty(IOnVerificationListenerImplementor value)
        {
            return value.OnVerificationFailedHandler == null && value.OnVerificationSuccessHandler == null;
        }
    }

   
    //Impleme ENds
}
