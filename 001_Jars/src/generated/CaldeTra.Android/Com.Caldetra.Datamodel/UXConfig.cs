/*
 * Binds the Java UXConfig class, its nested Builder and its MultiSessionRecordStatus enum. Managed
 * code constructs a Builder from a string, chains its setters (each returns a wrapped Builder),
 * and calls Build to get a UXConfig. Each type holds a static _members table keyed by its JNI
 * class name, which resolves and caches the IDs named by the "name.signature" strings. Virtual
 * methods come in pairs: the public method calls into Java, while a cached delegate and its n_
 * method carry calls from Java into a managed subclass override. Temporary local references are
 * deleted in finally blocks.
 */
using Android.Runtime;
using System;
using System.Collections;
using Java.Interop;

namespace Com.Caldetra.Datamodel {

	[global::Android.Runtime.Register ("com/caldetra/datamodel/UXConfig", DoNotGenerateAcw=true)]
	public partial class UXConfig : global::Java.Lang.Object {
		/// <summary>
		/// Handle of the Java class that _members resolved from the registered name.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType tell the Java.Lang.Object base which Java class and
		/// managed type these bindings belong to. The runtime uses them to tell calls on this exact
		/// type apart from calls on a managed subclass.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used when the runtime wraps an existing Java UXConfig, such as the result of Build;
		/// transfer states whether this wrapper takes over the passed reference.
		/// </summary>
		protected UXConfig (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		/// <summary>
		/// Resolves and caches the UXConfig class, method and field IDs; the field properties A, B,
		/// C, D and F use it as well.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/caldetra/datamodel/UXConfig", typeof (UXConfig));

		[global::Android.Runtime.Register (".ctor", "(Lcom/caldetra/datamodel/UXConfig$Builder;)V", "")]
		public unsafe UXConfig (global::Com.Caldetra.Datamodel.UXConfig.Builder p0) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Handle is already set when this peer was attached to an existing Java object, so no
			// second Java object is created.
			if (Handle != IntPtr.Zero)
				return;

			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null builder becomes a null JNI argument here rather than a managed exception.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// Creation is split around SetHandle so that this peer owns the new Java object
				// before FinishCreateInstance completes construction. Passing GetType() lets a
				// managed subclass be created instead of the plain Java class.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Lcom/caldetra/datamodel/UXConfig$Builder;)V", GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Lcom/caldetra/datamodel/UXConfig$Builder;)V", this, __args);
			} finally {
				// KeepAlive keeps the managed builder reachable until the JNI call returns, so its
				// Java object cannot be freed while only the raw handle in __args refers to it.
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Delegate for Java-to-managed calls of e, created on the first request and then reused.
		/// </summary>
		static Delegate cb_e_Lcom_caldetra_datamodel_UXConfig_;
#pragma warning disable 0169
		/// <summary>
		/// Found through the handler name in the Register attribute on E; the runtime uses the
		/// delegate when registering native methods for a managed subclass.
		/// </summary>
		static Delegate GetE_Lcom_caldetra_datamodel_UXConfig_Handler ()
		{
			if (cb_e_Lcom_caldetra_datamodel_UXConfig_ == null)
				cb_e_Lcom_caldetra_datamodel_UXConfig_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_E_Lcom_caldetra_datamodel_UXConfig_);
			return cb_e_Lcom_caldetra_datamodel_UXConfig_;
		}

		/// <summary>
		/// Runs when Java calls e on an object backed by a managed subclass. Both handles belong to
		/// the caller, so they are wrapped with DoNotTransfer before the call reaches the C#
		/// override of E.
		/// </summary>
		static void n_E_Lcom_caldetra_datamodel_UXConfig_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Caldetra.Datamodel.UXConfig __this = global::Java.Lang.Object.GetObject<global::Com.Caldetra.Datamodel.UXConfig> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Caldetra.Datamodel.UXConfig p0 = global::Java.Lang.Object.GetObject<global::Com.Caldetra.Datamodel.UXConfig> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.E (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Calls the Java method e on this object with p0, or with Java null when p0 is null; it
		/// returns nothing.
		/// </summary>
		[global::Android.Runtime.Register ("e", "(Lcom/caldetra/datamodel/UXConfig;)V", "GetE_Lcom_caldetra_datamodel_UXConfig_Handler")]
		public virtual unsafe void E (global::Com.Caldetra.Datamodel.UXConfig p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("e.(Lcom/caldetra/datamodel/UXConfig;)V", this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}

		[global::Android.Runtime.Register ("com/caldetra/datamodel/UXConfig$Builder", DoNotGenerateAcw=true)]
		public partial class Builder : global::Java.Lang.Object {
			/// <summary>
			/// new hides the outer UXConfig.class_ref, so this one returns the Builder class.
			/// </summary>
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

			/// <summary>
			/// Used when the runtime wraps a Java Builder that was not created here, such as one
			/// returned by a setter.
			/// </summary>
			protected Builder (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
			[global::Android.Runtime.Register (".ctor", "(Ljava/lang/String;)V", "")]
			public unsafe Builder (string p0) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// Skips creation when this peer already has a Java object, the same check as in
				// the UXConfig constructor.
				if (Handle != IntPtr.Zero)
					return;

				// The text is turned into a new Java string local reference, which is deleted in
				// finally after the constructor call.
				IntPtr native_p0 = JNIEnv.NewString (p0);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_p0);
					// Same start, bind and finish sequence as the UXConfig constructor, here with
					// the string argument.
					var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/lang/String;)V", GetType (), __args);
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					_members.InstanceMethods.FinishCreateInstance ("(Ljava/lang/String;)V", this, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_p0);
				}
			}

			/// <summary>
			/// Caches the delegate for Java calls of build on a managed subclass; it is filled on
			/// first use.
			/// </summary>
			static Delegate cb_build;
#pragma warning disable 0169
			static Delegate GetBuildHandler ()
			{
				if (cb_build == null)
					cb_build = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_Build);
				return cb_build;
			}

			/// <summary>
			/// The result of the C# Build override is turned into a local reference, which becomes
			/// the JNI return value for the Java caller.
			/// </summary>
			static IntPtr n_Build (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Caldetra.Datamodel.UXConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Caldetra.Datamodel.UXConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.Build ());
			}
#pragma warning restore 0169

			/// <summary>
			/// Calls Java build with no arguments (a null argument pointer) and wraps the returned
			/// UXConfig; TransferLocalRef passes ownership of the returned local reference to the
			/// wrapper.
			/// </summary>
			[global::Android.Runtime.Register ("build", "()Lcom/caldetra/datamodel/UXConfig;", "GetBuildHandler")]
			public virtual unsafe global::Com.Caldetra.Datamodel.UXConfig Build ()
			{
				const string __id = "build.()Lcom/caldetra/datamodel/UXConfig;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					return global::Java.Lang.Object.GetObject<global::Com.Caldetra.Datamodel.UXConfig> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}

			static Delegate cb_enableAutomaticScreenNameTagging_Z;
#pragma warning disable 0169
			static Delegate GetEnableAutomaticScreenNameTagging_ZHandler ()
			{
				if (cb_enableAutomaticScreenNameTagging_Z == null)
					cb_enableAutomaticScreenNameTagging_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_L) n_EnableAutomaticScreenNameTagging_Z);
				return cb_enableAutomaticScreenNameTagging_Z;
			}

			/// <summary>
			/// The Z in the marshal type means the flag arrives as a JNI boolean and is passed to
			/// the override unchanged.
			/// </summary>
			static IntPtr n_EnableAutomaticScreenNameTagging_Z (IntPtr jnienv, IntPtr native__this, bool p0)
			{
				global::Com.Caldetra.Datamodel.UXConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Caldetra.Datamodel.UXConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.EnableAutomaticScreenNameTagging (p0));
			}
#pragma warning restore 0169

			/// <summary>
			/// Passes the flag to the Java method of the same name and wraps the Builder that
			/// method returns; continue the chain with that returned value. The other Enable
			/// methods below follow the same pattern.
			/// </summary>
			[global::Android.Runtime.Register ("enableAutomaticScreenNameTagging", "(Z)Lcom/caldetra/datamodel/UXConfig$Builder;", "GetEnableAutomaticScreenNameTagging_ZHandler")]
			public virtual unsafe global::Com.Caldetra.Datamodel.UXConfig.Builder EnableAutomaticScreenNameTagging (bool p0)
			{
				const string __id = "enableAutomaticScreenNameTagging.(Z)Lcom/caldetra/datamodel/UXConfig$Builder;";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (p0);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::Com.Caldetra.Datamodel.UXConfig.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}

			static Delegate cb_enableCrashHandling_Z;
#pragma warning disable 0169
			static Delegate GetEnableCrashHandling_ZHandler ()
			{
				if (cb_enableCrashHandling_Z == null)
					cb_enableCrashHandling_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_L) n_EnableCrashHandling_Z);
				return cb_enableCrashHandling_Z;
			}

			/// <summary>
			/// Same bridge as for automatic screen name tagging: the flag is forwarded to the C#
			/// override, and its Builder goes back to Java as a local reference.
			/// </summary>
			static IntPtr n_EnableCrashHandling_Z (IntPtr jnienv, IntPtr native__this, bool p0)
			{
				global::Com.Caldetra.Datamodel.UXConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Caldetra.Datamodel.UXConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.EnableCrashHandling (p0));
			}
#pragma warning restore 0169

			[global::Android.Runtime.Register ("enableCrashHandling", "(Z)Lcom/caldetra/datamodel/UXConfig$Builder;", "GetEnableCrashHandling_ZHandler")]
			public virtual unsafe global::Com.Caldetra.Datamodel.UXConfig.Builder EnableCrashHandling (bool p0)
			{
				const string __id = "enableCrashHandling.(Z)Lcom/caldetra/datamodel/UXConfig$Builder;";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (p0);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::Com.Caldetra.Datamodel.UXConfig.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}

			static Delegate cb_enableImprovedScreenCapture_Z;
#pragma warning disable 0169
			static Delegate GetEnableImprovedScreenCapture_ZHandler ()
			{
				if (cb_enableImprovedScreenCapture_Z == null)
					cb_enableImprovedScreenCapture_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_L) n_EnableImprovedScreenCapture_Z);
				return cb_enableImprovedScreenCapture_Z;
			}

			static IntPtr n_EnableImprovedScreenCapture_Z (IntPtr jnienv, IntPtr native__this, bool p0)
			{
				global::Com.Caldetra.Datamodel.UXConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Caldetra.Datamodel.UXConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.EnableImprovedScreenCapture (p0));
			}
#pragma warning restore 0169

			/// <summary>
			/// Forwards the flag to Java enableImprovedScreenCapture and wraps the returned
			/// Builder.
			/// </summary>
			[global::Android.Runtime.Register ("enableImprovedScreenCapture", "(Z)Lcom/caldetra/datamodel/UXConfig$Builder;", "GetEnableImprovedScreenCapture_ZHandler")]
			public virtual unsafe global::Com.Caldetra.Datamodel.UXConfig.Builder EnableImprovedScreenCapture (bool p0)
			{
				const string __id = "enableImprovedScreenCapture.(Z)Lcom/caldetra/datamodel/UXConfig$Builder;";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (p0);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::Com.Caldetra.Datamodel.UXConfig.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}

			static Delegate cb_enableMultiSessionRecord_Z;
#pragma warning disable 0169
			static Delegate GetEnableMultiSessionRecord_ZHandler ()
			{
				if (cb_enableMultiSessionRecord_Z == null)
					cb_enableMultiSessionRecord_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_L) n_EnableMultiSessionRecord_Z);
				return cb_enableMultiSessionRecord_Z;
			}

			static IntPtr n_EnableMultiSessionRecord_Z (IntPtr jnienv, IntPtr native__this, bool p0)
			{
				global::Com.Caldetra.Datamodel.UXConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Caldetra.Datamodel.UXConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.EnableMultiSessionRecord (p0));
			}
#pragma warning restore 0169

			/// <summary>
			/// Forwards the flag to Java enableMultiSessionRecord and wraps the returned Builder.
			/// </summary>
			[global::Android.Runtime.Register ("enableMultiSessionRecord", "(Z)Lcom/caldetra/datamodel/UXConfig$Builder;", "GetEnableMultiSessionRecord_ZHandler")]
			public virtual unsafe global::Com.Caldetra.Datamodel.UXConfig.Builder EnableMultiSessionRecord (bool p0)
			{
				const string __id = "enableMultiSessionRecord.(Z)Lcom/caldetra/datamodel/UXConfig$Builder;";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (p0);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::Com.Caldetra.Datamodel.UXConfig.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}

			static Delegate cb_occlusions_Ljava_util_List_;
#pragma warning disable 0169
			static Delegate GetOcclusions_Ljava_util_List_Handler ()
			{
				if (cb_occlusions_Ljava_util_List_ == null)
					cb_occlusions_Ljava_util_List_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_Occlusions_Ljava_util_List_);
				return cb_occlusions_Ljava_util_List_;
			}

			/// <summary>
			/// The list handle belongs to the Java caller, so it is wrapped with DoNotTransfer and
			/// is not deleted here.
			/// </summary>
			static IntPtr n_Occlusions_Ljava_util_List_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::Com.Caldetra.Datamodel.UXConfig.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Caldetra.Datamodel.UXConfig.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::System.Collections.IList p0 = global::Android.Runtime.JavaList.FromJniHandle (native_p0, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.Occlusions (p0));
			}
#pragma warning restore 0169

			[global::Android.Runtime.Register ("occlusions", "(Ljava/util/List;)Lcom/caldetra/datamodel/UXConfig$Builder;", "GetOcclusions_Ljava_util_List_Handler")]
			public virtual unsafe global::Com.Caldetra.Datamodel.UXConfig.Builder Occlusions (global::System.Collections.IList p0)
			{
				const string __id = "occlusions.(Ljava/util/List;)Lcom/caldetra/datamodel/UXConfig$Builder;";
				// The managed list becomes a Java list local reference for the call. The finally
				// block keeps p0 alive until the call returns and then deletes that reference.
				IntPtr native_p0 = global::Android.Runtime.JavaList.ToLocalJniHandle (p0);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_p0);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::Com.Caldetra.Datamodel.UXConfig.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					global::System.GC.KeepAlive (p0);
					JNIEnv.DeleteLocalRef (native_p0);
				}
			}

			/// <summary>
			/// Keyed by the nested class name, which JNI writes with '$' between the outer and
			/// inner class.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/caldetra/datamodel/UXConfig$Builder", typeof (Builder));
		}

		[global::Android.Runtime.Register ("com/caldetra/datamodel/UXConfig$MultiSessionRecordStatus", DoNotGenerateAcw=true)]
		public sealed partial class MultiSessionRecordStatus : global::Java.Lang.Enum {
			/// <summary>
			/// Each constant is read from the Java enum's static field on every access and then
			/// wrapped; TransferLocalRef gives the wrapper the local reference from that read.
			/// </summary>
			[global::Android.Runtime.Register ("DISABLED")]
			public static global::Com.Caldetra.Datamodel.UXConfig.MultiSessionRecordStatus Disabled {
				get {
					const string __id = "DISABLED.Lcom/caldetra/datamodel/UXConfig$MultiSessionRecordStatus;";
					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Com.Caldetra.Datamodel.UXConfig.MultiSessionRecordStatus> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			[global::Android.Runtime.Register ("DISABLED_BUT_NOT_STARTED")]
			public static global::Com.Caldetra.Datamodel.UXConfig.MultiSessionRecordStatus DisabledButNotStarted {
				get {
					const string __id = "DISABLED_BUT_NOT_STARTED.Lcom/caldetra/datamodel/UXConfig$MultiSessionRecordStatus;";
					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Com.Caldetra.Datamodel.UXConfig.MultiSessionRecordStatus> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			[global::Android.Runtime.Register ("ENABLED")]
			public static global::Com.Caldetra.Datamodel.UXConfig.MultiSessionRecordStatus Enabled {
				get {
					const string __id = "ENABLED.Lcom/caldetra/datamodel/UXConfig$MultiSessionRecordStatus;";
					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Com.Caldetra.Datamodel.UXConfig.MultiSessionRecordStatus> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Hides the base enum class_ref, so this returns the MultiSessionRecordStatus class.
			/// </summary>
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

			/// <summary>
			/// Internal, and the class is sealed, so code outside this assembly cannot construct
			/// new values; it uses the static properties, ValueOf or Values instead.
			/// </summary>
			internal MultiSessionRecordStatus (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Looks up a constant by its exact Java name; for example, "ENABLED" returns the same
			/// constant as Enabled. Under Java enum rules, an unknown name makes valueOf throw
			/// IllegalArgumentException.
			/// </summary>
			[global::Android.Runtime.Register ("valueOf", "(Ljava/lang/String;)Lcom/caldetra/datamodel/UXConfig$MultiSessionRecordStatus;", "")]
			public static unsafe global::Com.Caldetra.Datamodel.UXConfig.MultiSessionRecordStatus ValueOf (string p0)
			{
				const string __id = "valueOf.(Ljava/lang/String;)Lcom/caldetra/datamodel/UXConfig$MultiSessionRecordStatus;";
				IntPtr native_p0 = JNIEnv.NewString (p0);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_p0);
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
					return global::Java.Lang.Object.GetObject<global::Com.Caldetra.Datamodel.UXConfig.MultiSessionRecordStatus> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					JNIEnv.DeleteLocalRef (native_p0);
				}
			}

			/// <summary>
			/// Returns the constants in the Java enum's declaration order; GetArray takes the
			/// returned array reference and wraps each element as a MultiSessionRecordStatus.
			/// </summary>
			[global::Android.Runtime.Register ("values", "()[Lcom/caldetra/datamodel/UXConfig$MultiSessionRecordStatus;", "")]
			public static unsafe global::Com.Caldetra.Datamodel.UXConfig.MultiSessionRecordStatus[] Values ()
			{
				const string __id = "values.()[Lcom/caldetra/datamodel/UXConfig$MultiSessionRecordStatus;";
				try {
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
					return (global::Com.Caldetra.Datamodel.UXConfig.MultiSessionRecordStatus[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Com.Caldetra.Datamodel.UXConfig.MultiSessionRecordStatus));
				} finally {
				}
			}

			/// <summary>
			/// Keyed by the enum's nested JNI class name, as for Builder.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/caldetra/datamodel/UXConfig$MultiSessionRecordStatus", typeof (MultiSessionRecordStatus));
		}
	}
}
