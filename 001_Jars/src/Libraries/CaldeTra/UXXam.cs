/*
 * Exposes the static API of one Java class to managed Android code. Each public static member
 * packs its arguments into JNI argument slots, calls the matching static Java method through the
 * shared peer-member table, and turns any jboolean, jint, string or list result back into a
 * managed value. Strings, lists and maps become local JNI references that a finally block deletes
 * after the call. Wrapper objects instead pass their own handle and are kept reachable with
 * GC.KeepAlive until the call returns. The two verification events share one listener implementor,
 * held weakly per instance and registered through the static add and remove methods.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.Runtime;
using Android.Views;
using Java.Interop;
using Org.Json;

namespace Com.internals.CaldeTra {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']"
	[global::Android.Runtime.Register ("com/caldetra/xamarin/XamarinAPI", DoNotGenerateAcw=true)]
	public class UXXam : global::Java.Lang.Object {

		/// <summary>
		/// Shared lookup table for the bound Java class. It resolves the JNI class from the name
		/// string and finds each Java method by the "name.signature" key that every member below
		/// passes to its Invoke call. A key must match the Java method name and JNI signature
		/// exactly, or the lookup fails only when that member is first used. Because the field is
		/// static, one table serves all instances and every static call.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/caldetra/xamarin/XamarinAPI", typeof (UXXam));

		/// <summary>
		/// Raw JNI class handle read from the peer table, for internal code that needs the jclass
		/// itself rather than the invoke helpers; it is the same handle that ThresholdClass
		/// returns.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Gives the Java.Lang.Object base the same table the static members use, so instance
		/// construction resolves the same Java class. The two attributes only hide this member from
		/// debugger views and editor completion.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Tells the base type which Java class this binding stands for, taken from the peer table
		/// rather than from the runtime class of any particular instance.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Managed side of ThresholdClass: the type the peer table was created with, which is UXXam
		/// itself even when the object is a managed subclass.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a Java object that already exists. The runtime uses it when a Java reference of
		/// this class has to appear as a managed object, and transfer says whether the wrapper
		/// takes ownership of the passed reference.
		/// </summary>
		protected UXXam (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/constructor[@name='XamarinAPI' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe UXXam () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// The base call leaves Handle at zero. A nonzero Handle here means the object was
			// already bound to a Java instance during base construction, so creating a second Java
			// object must be skipped.
			if (Handle != IntPtr.Zero)
				return;

			// Construction runs in two steps around SetHandle. StartCreateInstance obtains a Java
			// object for the runtime type from GetType, so a managed subclass is not treated as
			// the plain bound class. SetHandle then takes ownership of the returned local
			// reference. FinishCreateInstance completes construction with the no-argument ()V
			// constructor against this wrapper, so the handle has to be set before it runs.
			try {
				var __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

		/// <summary>
		/// Static and read-only. Every read makes a fresh JNI call to the boolean Java method and
		/// caches nothing, so two reads in a row can differ.
		/// </summary>
		public static unsafe bool IsRecording {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='isRecording' and count(parameter)=0]"
			[Register ("isRecording", "()Z", "")]
			get {
				return _members.StaticMethods.InvokeBooleanMethod ("isRecording.()Z", null);
			}

		}

		/// <summary>
		/// Static property whose getter and setter each map to their own Java method. No value is
		/// stored in managed code, so every read goes to Java and reflects what Java holds at that
		/// moment.
		/// </summary>
		public static unsafe bool MultiSessionRecord {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='getMultiSessionRecord' and count(parameter)=0]"
			[Register ("getMultiSessionRecord", "()Z", "")]
			get {
				return _members.StaticMethods.InvokeBooleanMethod ("getMultiSessionRecord.()Z", null);
			}


			// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='setMultiSessionRecord' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("setMultiSessionRecord", "(Z)V", "")]
			set {
				// The setter packs the bool into a one-slot stackalloc buffer as a jboolean. The
				// buffer lives only for this call, and that is enough because Java receives the
				// value itself, not the buffer.
				const string __id = "setMultiSessionRecord.(Z)V";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='addScreenNameToIgnore' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("addScreenNameToIgnore", "(Ljava/lang/String;)V", "")]
		public static unsafe void AddScreenNameToIgnore (string p0)
		{
			// Pattern used by every string-taking method below. NewString makes a Java string as a
			// local reference before the try, the call runs inside the try, and the finally
			// deletes that reference even when the Java method throws. Managed code on an attached
			// thread has no native frame that returns to release local references, so without the
			// delete they would build up over repeated calls.
			var p0_ = JNIEnv.NewString (p0);
			const string __id = "addScreenNameToIgnore.(Ljava/lang/String;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0_);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				JNIEnv.DeleteLocalRef (p0_);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='addScreenNamesToIgnore' and count(parameter)=1 and parameter[1][@type='java.util.List&lt;java.lang.String&gt;']]"
		[Register ("addScreenNamesToIgnore", "(Ljava/util/List;)V", "")]
		public static unsafe void AddScreenNamesToIgnore (global::System.Collections.IList p0)
		{
			// JavaList.ToLocalJniHandle turns the managed IList into a local reference to a
			// java.util.List, and the finally deletes it like a string. The Java signature
			// declares a list of strings, but nothing here checks the element types before the
			// call.
			var p0_ = global::Android.Runtime.JavaList.ToLocalJniHandle (p0);
			const string __id = "addScreenNamesToIgnore.(Ljava/util/List;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0_);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				JNIEnv.DeleteLocalRef (p0_);
				// KeepAlive keeps the managed list reachable until after the Java call. Without
				// it, the list could be collected while the call is still running.
				GC.KeepAlive (p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='addTagWithProperties' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("addTagWithProperties", "(Ljava/lang/String;)V", "")]
		public static unsafe void AddTagWithProperties (string p0)
		{
			// Tag name only. C# overload resolution on the argument types picks which of the three
			// Java addTagWithProperties signatures runs. This one sends a single string slot and
			// deletes its reference afterwards.
			var p0_ = JNIEnv.NewString (p0);
			const string __id = "addTagWithProperties.(Ljava/lang/String;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0_);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				JNIEnv.DeleteLocalRef (p0_);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='addTagWithProperties' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.util.Map&lt;java.lang.String, java.lang.Object&gt;']]"
		[Register ("addTagWithProperties", "(Ljava/lang/String;Ljava/util/Map;)V", "")]
		public static unsafe void AddTagWithProperties (string p0, global::System.Collections.IDictionary p1)
		{
			var p0_ = JNIEnv.NewString (p0);
			// The dictionary becomes a local java.util.Map reference. Both that reference and the
			// string reference are deleted in the finally, and p1 is kept alive through the call.
			var p1_ = global::Android.Runtime.JavaDictionary.ToLocalJniHandle (p1);
			const string __id = "addTagWithProperties.(Ljava/lang/String;Ljava/util/Map;)V";
			try {
				// Slot order has to follow the signature key: slot 0 holds the String and slot 1
				// the Map. A mismatch would not be caught here, only by Java at call time.
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0_);
				__args [1] = new JniArgumentValue (p1_);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				JNIEnv.DeleteLocalRef (p0_);
				JNIEnv.DeleteLocalRef (p1_);
				GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='addTagWithProperties' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='org.json.JSONObject']]"
		[Register ("addTagWithProperties", "(Ljava/lang/String;Lorg/json/JSONObject;)V", "")]
		public static unsafe void AddTagWithProperties (string p0, global::Org.Json.JSONObject p1)
		{
			// Passing a bare null as the second argument does not compile, because it matches both
			// this overload and the IDictionary one. Casting the null to JSONObject or IDictionary
			// selects one of them.
			var p0_ = JNIEnv.NewString (p0);
			const string __id = "addTagWithProperties.(Ljava/lang/String;Lorg/json/JSONObject;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0_);
				// A JSONObject is already a Java peer, so its own handle goes into the slot and no
				// new reference is created. A null object becomes a null jobject (IntPtr.Zero).
				__args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// Only the string reference is deleted here. The JSONObject handle belongs to its
				// wrapper, and deleting it would leave the wrapper holding a dead reference, so
				// KeepAlive keeps the wrapper and its handle valid until the call finishes.
				JNIEnv.DeleteLocalRef (p0_);
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Weak link to the one listener implementor shared by both verification events below.
		/// Being weak, it does not keep the implementor alive by itself. Once the target is gone,
		/// the next handler that is added makes and registers a fresh implementor.
		/// </summary>
		WeakReference weak_implementor_AddVerificationListener;

		/// <summary>
		/// Factory that EventHelper calls when the weak field has no live implementor; it passes
		/// this instance to the implementor's constructor.
		/// </summary>
		private global::Com.internals.CaldeTra.IOnVerificationListenerImplementor __CreateIOnVerificationListenerImplementor ()
		{
			return new global::Com.internals.CaldeTra.IOnVerificationListenerImplementor (this);
		}

		/// <summary>
		/// Adding a handler goes through EventHelper. It takes the implementor from the weak field,
		/// or builds one with the factory and registers it through the static
		/// AddVerificationListener, then attaches the delegate to the failure handler. Registration
		/// is static but the field belongs to each instance, so two UXXam objects with handlers
		/// register two separate listeners with Java.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("CodeQuality", "CQ1001:DoNotAssociateEventHandlerWithObject", Justification="The event actual stores the delegate in the backing field 'weak_implementor_AddVerificationListener', and will not cause a leak.")]
		public event global::System.EventHandler<global::Com.internals.CaldeTra.VerificationFailedEventArgs> VerificationFailed {
			add {
				global::Java.Interop.EventHelper.AddEventHandler<global::Com.internals.CaldeTra.IOnVerificationListener, global::Com.internals.CaldeTra.IOnVerificationListenerImplementor>(
						ref weak_implementor_AddVerificationListener,
						__CreateIOnVerificationListenerImplementor,
						AddVerificationListener,
						__h => __h.OnVerificationFailedHandler += value);
			}
			// Removing detaches the delegate from the shared implementor. Once __IsEmpty reports
			// nothing left on it, EventHelper unregisters it through RemoveVerificationListener.
			remove {
				global::Java.Interop.EventHelper.RemoveEventHandler<global::Com.internals.CaldeTra.IOnVerificationListener, global::Com.internals.CaldeTra.IOnVerificationListenerImplementor>(
						ref weak_implementor_AddVerificationListener,
						global::Com.internals.CaldeTra.IOnVerificationListenerImplementor.__IsEmpty,
						__v => RemoveVerificationListener (__v),
						__h => __h.OnVerificationFailedHandler -= value);
			}
		}

		/// <summary>
		/// Same add path and same weak field as VerificationFailed, so subscribing to both events
		/// reuses one implementor and registers it once. Only the handler slot differs, and this
		/// event uses plain EventHandler with no custom argument type.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("CodeQuality", "CQ1001:DoNotAssociateEventHandlerWithObject", Justification="The event actual stores the delegate in the backing field 'weak_implementor_AddVerificationListener', and will not cause a leak.")]
		public event global::System.EventHandler VerificationSuccess {
			add {
				global::Java.Interop.EventHelper.AddEventHandler<global::Com.internals.CaldeTra.IOnVerificationListener, global::Com.internals.CaldeTra.IOnVerificationListenerImplementor>(
						ref weak_implementor_AddVerificationListener,
						__CreateIOnVerificationListenerImplementor,
						AddVerificationListener,
						__h => __h.OnVerificationSuccessHandler += value);
			}
			// Whether the Java listener is unregistered depends on __IsEmpty for the whole shared
			// implementor, not only on this event's handlers. Removing a success handler therefore
			// does not by itself stop failure callbacks.
			remove {
				global::Java.Interop.EventHelper.RemoveEventHandler<global::Com.internals.CaldeTra.IOnVerificationListener, global::Com.internals.CaldeTra.IOnVerificationListenerImplementor>(
						ref weak_implementor_AddVerificationListener,
						global::Com.internals.CaldeTra.IOnVerificationListenerImplementor.__IsEmpty,
						__v => RemoveVerificationListener (__v),
						__h => __h.OnVerificationSuccessHandler -= value);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='addVerificationListener' and count(parameter)=1 and parameter[1][@type='com.caldetra.OnVerificationListener']]"
		[Register ("addVerificationListener", "(Lcom/caldetra/OnVerificationListener;)V", "")]
		public static unsafe void AddVerificationListener (global::Com.internals.CaldeTra.IOnVerificationListener p0)
		{
			// The interface parameter is cast to Java.Lang.Object to reach its handle. An
			// implementation that does not derive from Java.Lang.Object makes the cast throw
			// InvalidCastException before any JNI call; null is sent as a null jobject.
			const string __id = "addVerificationListener.(Lcom/caldetra/OnVerificationListener;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// This keeps the listener reachable only for the duration of the call. Nothing in
				// this method holds it once the call returns.
				GC.KeepAlive (p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='allowShortBreakForAnotherApp' and count(parameter)=0]"
		[Register ("allowShortBreakForAnotherApp", "()V", "")]
		public static unsafe void AllowShortBreakForAnotherApp ()
		{
			// Three overloads share one Java name and differ only in signature: ()V here, (Z)V
			// with a bool and (I)V with an int. The C# argument type alone picks one. For example,
			// AllowShortBreakForAnotherApp(5000) binds to the (I)V form and
			// AllowShortBreakForAnotherApp(true) to the (Z)V form.
			const string __id = "allowShortBreakForAnotherApp.()V";
			try {
				_members.StaticMethods.InvokeVoidMethod (__id, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='allowShortBreakForAnotherApp' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("allowShortBreakForAnotherApp", "(Z)V", "")]
		public static unsafe void AllowShortBreakForAnotherApp (bool p0)
		{
			// The bool becomes a jboolean in a single stack slot. There is no local reference, so
			// this overload needs no cleanup.
			const string __id = "allowShortBreakForAnotherApp.(Z)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='allowShortBreakForAnotherApp' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("allowShortBreakForAnotherApp", "(I)V", "")]
		public static unsafe void AllowShortBreakForAnotherApp (int p0)
		{
			// Int32 maps one to one onto JNI jint, so every value, negatives and zero included,
			// reaches Java unchanged. No range check happens on the managed side.
			const string __id = "allowShortBreakForAnotherApp.(I)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='applyOcclusion' and count(parameter)=1 and parameter[1][@type='com.caldetra.datamodel.CaldeTraOcclusion']]"
		[Register ("applyOcclusion", "(Lcom/caldetra/datamodel/CaldeTraOcclusion;)V", "")]
		public static unsafe void ApplyOcclusion (global::Com.Caldetra.Datamodel.IUXCamOcclusion p0)
		{
			// Sends the Java peer handle of the occlusion object. As with the listener methods, an
			// implementation of the interface that is not a Java.Lang.Object throws at the cast,
			// and null is sent as IntPtr.Zero.
			const string __id = "applyOcclusion.(Lcom/caldetra/datamodel/CaldeTraOcclusion;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// Keeps the occlusion wrapper reachable until Java has received its handle.
				GC.KeepAlive (p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='cancelCurrentSession' and count(parameter)=0]"
		[Register ("cancelCurrentSession", "()V", "")]
		public static unsafe void CancelCurrentSession ()
		{
			// Calls that take no arguments, like this one, pass null instead of a slot buffer,
			// because the ()V signature has nothing to fill.
			const string __id = "cancelCurrentSession.()V";
			try {
				_members.StaticMethods.InvokeVoidMethod (__id, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='cancelRecording' and count(parameter)=0]"
		[Register ("cancelRecording", "()V", "")]
		public static unsafe void CancelRecording ()
		{
			// Marshals exactly like CancelCurrentSession and differs only in the Java method it
			// names; any difference in effect comes from Java.
			const string __id = "cancelRecording.()V";
			try {
				_members.StaticMethods.InvokeVoidMethod (__id, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='deletePendingUploads' and count(parameter)=0]"
		[Register ("deletePendingUploads", "()V", "")]
		public static unsafe void DeletePendingUploads ()
		{
			// Pure forwarder. Managed code keeps no upload or session state of its own, so nothing
			// here needs updating after the call.
			const string __id = "deletePendingUploads.()V";
			try {
				_members.StaticMethods.InvokeVoidMethod (__id, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='disableCrashHandling' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("disableCrashHandling", "(Z)V", "")]
		public static unsafe void DisableCrashHandling (bool p0)
		{
			// The bool argument goes straight through as a jboolean in slot 0.
			const string __id = "disableCrashHandling.(Z)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='identify' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("identify", "(Ljava/lang/String;)V", "")]
		public static unsafe void Identify (string p0)
		{
			// Single-string case of the shared pattern: one local string reference, freed in the
			// finally whether or not Java throws.
			var p0_ = JNIEnv.NewString (p0);
			const string __id = "identify.(Ljava/lang/String;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0_);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				JNIEnv.DeleteLocalRef (p0_);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='ignoreRecording' and count(parameter)=0]"
		[Register ("ignoreRecording", "()V", "")]
		public static unsafe void IgnoreRecording ()
		{
			// No-argument forwarder; the managed side tracks no recording state, so IsRecording
			// must be read to see any change.
			const string __id = "ignoreRecording.()V";
			try {
				_members.StaticMethods.InvokeVoidMethod (__id, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='logEvent' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("logEvent", "(Ljava/lang/String;)V", "")]
		public static unsafe void LogEvent (string p0)
		{
			// First of three logEvent overloads, matching the AddTagWithProperties set: name only,
			// name plus IDictionary, and name plus JSONObject.
			var p0_ = JNIEnv.NewString (p0);
			const string __id = "logEvent.(Ljava/lang/String;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0_);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				JNIEnv.DeleteLocalRef (p0_);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='logEvent' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.util.Map&lt;java.lang.String, java.lang.Object&gt;']]"
		[Register ("logEvent", "(Ljava/lang/String;Ljava/util/Map;)V", "")]
		public static unsafe void LogEvent (string p0, global::System.Collections.IDictionary p1)
		{
			// Example: LogEvent("purchase", new Dictionary<string, object> { { "count", 2 } })
			// binds here because Dictionary implements IDictionary. The name and the converted map
			// become two local references, and both are deleted in the finally.
			var p0_ = JNIEnv.NewString (p0);
			var p1_ = global::Android.Runtime.JavaDictionary.ToLocalJniHandle (p1);
			const string __id = "logEvent.(Ljava/lang/String;Ljava/util/Map;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0_);
				__args [1] = new JniArgumentValue (p1_);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				JNIEnv.DeleteLocalRef (p0_);
				JNIEnv.DeleteLocalRef (p1_);
				GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='logEvent' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='org.json.JSONObject']]"
		[Register ("logEvent", "(Ljava/lang/String;Lorg/json/JSONObject;)V", "")]
		public static unsafe void LogEvent (string p0, global::Org.Json.JSONObject p1)
		{
			// JSONObject form: only the name gets a new local reference, while the object travels
			// by its own handle.
			var p0_ = JNIEnv.NewString (p0);
			const string __id = "logEvent.(Ljava/lang/String;Lorg/json/JSONObject;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0_);
				// Null becomes IntPtr.Zero in slot 1. What Java does with a null object is decided
				// by the Java method.
				__args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				JNIEnv.DeleteLocalRef (p0_);
				// Deleting only p0_ is deliberate: p1's handle is owned by its wrapper, and
				// KeepAlive protects that wrapper until the call ends.
				GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='markSessionAsFavorite' and count(parameter)=0]"
		[Register ("markSessionAsFavorite", "()V", "")]
		public static unsafe void MarkSessionAsFavorite ()
		{
			// No-argument forwarder; nothing is returned or recorded on the managed side.
			const string __id = "markSessionAsFavorite.()V";
			try {
				_members.StaticMethods.InvokeVoidMethod (__id, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='occludeAllTextFields' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("occludeAllTextFields", "(Z)V", "")]
		public static unsafe void OccludeAllTextFields (bool p0)
		{
			// Takes a bool, unlike OccludeAllTextView below, which takes no argument at all; both
			// forward straight to Java.
			const string __id = "occludeAllTextFields.(Z)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='occludeAllTextView' and count(parameter)=0]"
		[Register ("occludeAllTextView", "()V", "")]
		public static unsafe void OccludeAllTextView ()
		{
			// Empty signature, so the argument buffer is null.
			const string __id = "occludeAllTextView.()V";
			try {
				_members.StaticMethods.InvokeVoidMethod (__id, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='occludeSensitiveScreen' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("occludeSensitiveScreen", "(Z)V", "")]
		public static unsafe void OccludeSensitiveScreen (bool p0)
		{
			// One-flag form of occludeSensitiveScreen; the two-flag overload below is picked only
			// when two bools are passed.
			const string __id = "occludeSensitiveScreen.(Z)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='occludeSensitiveScreen' and count(parameter)=2 and parameter[1][@type='boolean'] and parameter[2][@type='boolean']]"
		[Register ("occludeSensitiveScreen", "(ZZ)V", "")]
		public static unsafe void OccludeSensitiveScreen (bool p0, bool p1)
		{
			const string __id = "occludeSensitiveScreen.(ZZ)V";
			try {
				// Both slots carry booleans, so swapping p0 and p1 would still compile and quietly
				// swap the Java parameters. Slot order has to follow the (ZZ)V signature.
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='occludeSensitiveView' and count(parameter)=1 and parameter[1][@type='android.view.View']]"
		[Register ("occludeSensitiveView", "(Landroid/view/View;)V", "")]
		public static unsafe void OccludeSensitiveView (global::Android.Views.View p0)
		{
			// View derives from Java.Lang.Object, so this cast cannot fail and only reaches the
			// Handle property. Null is sent as IntPtr.Zero.
			const string __id = "occludeSensitiveView.(Landroid/view/View;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// Keeps the view wrapper reachable until Java has its handle. Only the handle
				// crosses JNI, so the same View object identifies the same Java view across calls.
				GC.KeepAlive (p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='occludeSensitiveViewWithoutGesture' and count(parameter)=1 and parameter[1][@type='android.view.View']]"
		[Register ("occludeSensitiveViewWithoutGesture", "(Landroid/view/View;)V", "")]
		public static unsafe void OccludeSensitiveViewWithoutGesture (global::Android.Views.View p0)
		{
			// Marshals exactly like OccludeSensitiveView and differs only in the Java method it
			// names.
			const string __id = "occludeSensitiveViewWithoutGesture.(Landroid/view/View;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				GC.KeepAlive (p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='optIn' and count(parameter)=0]"
		[Register ("optIn", "()V", "")]
		public static unsafe void OptIn ()
		{
			// Opt-in and opt-out calls are all separate no-argument forwarders. No opt state is
			// held here, so the matching status methods are the only way to read it back.
			const string __id = "optIn.()V";
			try {
				_members.StaticMethods.InvokeVoidMethod (__id, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='optInOverall' and count(parameter)=0]"
		[Register ("optInOverall", "()V", "")]
		public static unsafe void OptInOverall ()
		{
			const string __id = "optInOverall.()V";
			try {
				_members.StaticMethods.InvokeVoidMethod (__id, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='optInOverallStatus' and count(parameter)=0]"
		[Register ("optInOverallStatus", "()Z", "")]
		public static unsafe bool OptInOverallStatus ()
		{
			// Returns the jboolean from Java as a bool, with a fresh query on every call.
			const string __id = "optInOverallStatus.()Z";
			try {
				return _members.StaticMethods.InvokeBooleanMethod (__id, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='optInStatus' and count(parameter)=0]"
		[Register ("optInStatus", "()Z", "")]
		public static unsafe bool OptInStatus ()
		{
			// Status query with no caching; calling it right after OptIn or OptOut asks Java
			// directly.
			const string __id = "optInStatus.()Z";
			try {
				return _members.StaticMethods.InvokeBooleanMethod (__id, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='optInVideoRecordingStatus' and count(parameter)=0]"
		[Register ("optInVideoRecordingStatus", "()Z", "")]
		public static unsafe bool OptInVideoRecordingStatus ()
		{
			// Same boolean query shape, for the video-recording opt flag.
			const string __id = "optInVideoRecordingStatus.()Z";
			try {
				return _members.StaticMethods.InvokeBooleanMethod (__id, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='optIntoVideoRecording' and count(parameter)=0]"
		[Register ("optIntoVideoRecording", "()V", "")]
		public static unsafe void OptIntoVideoRecording ()
		{
			// No-argument forwarder; read OptInVideoRecordingStatus to observe its effect.
			const string __id = "optIntoVideoRecording.()V";
			try {
				_members.StaticMethods.InvokeVoidMethod (__id, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='optOut' and count(parameter)=0]"
		[Register ("optOut", "()V", "")]
		public static unsafe void OptOut ()
		{
			// Counterpart of OptIn; like all opt calls, it keeps no managed copy of the flag.
			const string __id = "optOut.()V";
			try {
				_members.StaticMethods.InvokeVoidMethod (__id, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='optOutOfVideoRecording' and count(parameter)=0]"
		[Register ("optOutOfVideoRecording", "()V", "")]
		public static unsafe void OptOutOfVideoRecording ()
		{
			// Counterpart of OptIntoVideoRecording, forwarded without arguments.
			const string __id = "optOutOfVideoRecording.()V";
			try {
				_members.StaticMethods.InvokeVoidMethod (__id, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='optOutOverall' and count(parameter)=0]"
		[Register ("optOutOverall", "()V", "")]
		public static unsafe void OptOutOverall ()
		{
			// Counterpart of OptInOverall, forwarded without arguments.
			const string __id = "optOutOverall.()V";
			try {
				_members.StaticMethods.InvokeVoidMethod (__id, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='optStatus' and count(parameter)=0]"
		[Register ("optStatus", "()Z", "")]
		public static unsafe bool OptStatus ()
		{
			// Boolean query answered by Java on each call.
			const string __id = "optStatus.()Z";
			try {
				return _members.StaticMethods.InvokeBooleanMethod (__id, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='pause' and count(parameter)=0]"
		[Register ("pause", "()V", "")]
		public static unsafe void Pause ()
		{
			// No-argument forwarder. Pause and Resume map to one Java method each, with no pairing
			// check in managed code.
			const string __id = "pause.()V";
			try {
				_members.StaticMethods.InvokeVoidMethod (__id, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='pauseScreenRecording' and count(parameter)=0]"
		[Register ("pauseScreenRecording", "()V", "")]
		public static unsafe void PauseScreenRecording ()
		{
			// Separate Java method from Pause; ResumeScreenRecording is its counterpart call.
			const string __id = "pauseScreenRecording.()V";
			try {
				_members.StaticMethods.InvokeVoidMethod (__id, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='pendingSessionCount' and count(parameter)=0]"
		[Register ("pendingSessionCount", "()I", "")]
		public static unsafe int PendingSessionCount ()
		{
			// InvokeInt32Method returns the Java int unchanged, read fresh on each call. Zero is a
			// valid result, not an error marker.
			const string __id = "pendingSessionCount.()I";
			try {
				return _members.StaticMethods.InvokeInt32Method (__id, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='pluginType' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
		[Register ("pluginType", "(Ljava/lang/String;Ljava/lang/String;)V", "")]
		public static unsafe void PluginType (string p0, string p1)
		{
			// Two strings, each turned into its own local reference before the try; the finally
			// deletes both.
			var p0_ = JNIEnv.NewString (p0);
			var p1_ = JNIEnv.NewString (p1);
			const string __id = "pluginType.(Ljava/lang/String;Ljava/lang/String;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0_);
				__args [1] = new JniArgumentValue (p1_);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				JNIEnv.DeleteLocalRef (p0_);
				JNIEnv.DeleteLocalRef (p1_);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='removeAllScreenNamesToIgnore' and count(parameter)=0]"
		[Register ("removeAllScreenNamesToIgnore", "()V", "")]
		public static unsafe void RemoveAllScreenNamesToIgnore ()
		{
			// Clears in one call what the Add and Remove screen-name methods change one or many at
			// a time; ScreenNamesBeingIgnored reads the current set.
			const string __id = "removeAllScreenNamesToIgnore.()V";
			try {
				_members.StaticMethods.InvokeVoidMethod (__id, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='removeOcclusion' and count(parameter)=1 and parameter[1][@type='com.caldetra.datamodel.CaldeTraOcclusion']]"
		[Register ("removeOcclusion", "(Lcom/caldetra/datamodel/CaldeTraOcclusion;)V", "")]
		public static unsafe void RemoveOcclusion (global::Com.Caldetra.Datamodel.IUXCamOcclusion p0)
		{
			// Marshals exactly like ApplyOcclusion, sending the Java peer handle of the given
			// occlusion.
			const string __id = "removeOcclusion.(Lcom/caldetra/datamodel/CaldeTraOcclusion;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				GC.KeepAlive (p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='removeScreenNameToIgnore' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("removeScreenNameToIgnore", "(Ljava/lang/String;)V", "")]
		public static unsafe void RemoveScreenNameToIgnore (string p0)
		{
			// Single-name counterpart of AddScreenNameToIgnore, with the same string-reference
			// cleanup.
			var p0_ = JNIEnv.NewString (p0);
			const string __id = "removeScreenNameToIgnore.(Ljava/lang/String;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0_);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				JNIEnv.DeleteLocalRef (p0_);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='removeScreenNamesToIgnore' and count(parameter)=1 and parameter[1][@type='java.util.List&lt;java.lang.String&gt;']]"
		[Register ("removeScreenNamesToIgnore", "(Ljava/util/List;)V", "")]
		public static unsafe void RemoveScreenNamesToIgnore (global::System.Collections.IList p0)
		{
			// List counterpart of AddScreenNamesToIgnore: the same conversion to a local
			// java.util.List, deleted afterwards, with the managed list kept alive through the
			// call.
			var p0_ = global::Android.Runtime.JavaList.ToLocalJniHandle (p0);
			const string __id = "removeScreenNamesToIgnore.(Ljava/util/List;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0_);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				JNIEnv.DeleteLocalRef (p0_);
				GC.KeepAlive (p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='removeVerificationListener' and count(parameter)=1 and parameter[1][@type='com.caldetra.OnVerificationListener']]"
		[Register ("removeVerificationListener", "(Lcom/caldetra/OnVerificationListener;)V", "")]
		public static unsafe void RemoveVerificationListener (global::Com.internals.CaldeTra.IOnVerificationListener p0)
		{
			// Also used by the event remove accessors above, which pass it to EventHelper as the
			// unregister callback once the shared implementor is empty.
			const string __id = "removeVerificationListener.(Lcom/caldetra/OnVerificationListener;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				GC.KeepAlive (p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='resume' and count(parameter)=0]"
		[Register ("resume", "()V", "")]
		public static unsafe void Resume ()
		{
			// No-argument forwarder paired by name with Pause; the pairing is not enforced in
			// managed code.
			const string __id = "resume.()V";
			try {
				_members.StaticMethods.InvokeVoidMethod (__id, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='resumeScreenRecording' and count(parameter)=0]"
		[Register ("resumeScreenRecording", "()V", "")]
		public static unsafe void ResumeScreenRecording ()
		{
			// Counterpart call to PauseScreenRecording.
			const string __id = "resumeScreenRecording.()V";
			try {
				_members.StaticMethods.InvokeVoidMethod (__id, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='resumeShortBreakForAnotherApp' and count(parameter)=0]"
		[Register ("resumeShortBreakForAnotherApp", "()V", "")]
		public static unsafe void ResumeShortBreakForAnotherApp ()
		{
			// Closes what the AllowShortBreakForAnotherApp overloads start, taking no argument
			// whichever overload was used.
			const string __id = "resumeShortBreakForAnotherApp.()V";
			try {
				_members.StaticMethods.InvokeVoidMethod (__id, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='screenNamesBeingIgnored' and count(parameter)=0]"
		[Register ("screenNamesBeingIgnored", "()Ljava/util/List;", "")]
		public static unsafe global::System.Collections.IList ScreenNamesBeingIgnored ()
		{
			const string __id = "screenNamesBeingIgnored.()Ljava/util/List;";
			try {
				// The Java list comes back as a local reference. FromJniHandle with
				// TransferLocalRef takes ownership of that reference, so this method deletes
				// nothing itself, and the IList returned is built from the Java list.
				return global::Android.Runtime.JavaList.FromJniHandle (_members.StaticMethods.InvokeObjectMethod (__id, null).Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='setAutomaticScreenNameTagging' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setAutomaticScreenNameTagging", "(Z)V", "")]
		public static unsafe void SetAutomaticScreenNameTagging (bool p0)
		{
			// Single bool flag sent as a jboolean.
			const string __id = "setAutomaticScreenNameTagging.(Z)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='setSessionProperty' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
		[Register ("setSessionProperty", "(Ljava/lang/String;Ljava/lang/String;)V", "")]
		public static unsafe void SetSessionProperty (string p0, string p1)
		{
			// Key goes in slot 0 and value in slot 1. Both become local references, and both are
			// freed even if Java throws.
			var p0_ = JNIEnv.NewString (p0);
			var p1_ = JNIEnv.NewString (p1);
			const string __id = "setSessionProperty.(Ljava/lang/String;Ljava/lang/String;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0_);
				__args [1] = new JniArgumentValue (p1_);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				JNIEnv.DeleteLocalRef (p0_);
				JNIEnv.DeleteLocalRef (p1_);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='setUserIdentity' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("setUserIdentity", "(Ljava/lang/String;)V", "")]
		public static unsafe void SetUserIdentity (string p0)
		{
			// One string argument, freed after the call like the other single-string methods.
			var p0_ = JNIEnv.NewString (p0);
			const string __id = "setUserIdentity.(Ljava/lang/String;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0_);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				JNIEnv.DeleteLocalRef (p0_);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='setUserProperty' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='boolean']]"
		[Register ("setUserProperty", "(Ljava/lang/String;Z)V", "")]
		public static unsafe void SetUserProperty (string p0, bool p1)
		{
			// Three overloads chosen by the value's C# type. SetUserProperty("premium", true)
			// calls the (Ljava/lang/String;Z)V form, SetUserProperty("age", 30) the
			// (Ljava/lang/String;I)V form, and a string value the two-string form. A long or
			// double value matches none of them and does not compile.
			var p0_ = JNIEnv.NewString (p0);
			const string __id = "setUserProperty.(Ljava/lang/String;Z)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0_);
				__args [1] = new JniArgumentValue (p1);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				JNIEnv.DeleteLocalRef (p0_);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='setUserProperty' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='int']]"
		[Register ("setUserProperty", "(Ljava/lang/String;I)V", "")]
		public static unsafe void SetUserProperty (string p0, int p1)
		{
			// int value passed as jint in slot 1; only the key string needs a reference and
			// cleanup.
			var p0_ = JNIEnv.NewString (p0);
			const string __id = "setUserProperty.(Ljava/lang/String;I)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0_);
				__args [1] = new JniArgumentValue (p1);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				JNIEnv.DeleteLocalRef (p0_);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='setUserProperty' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
		[Register ("setUserProperty", "(Ljava/lang/String;Ljava/lang/String;)V", "")]
		public static unsafe void SetUserProperty (string p0, string p1)
		{
			// Both key and value are strings here, so two local references are created and both
			// are deleted in the finally.
			var p0_ = JNIEnv.NewString (p0);
			var p1_ = JNIEnv.NewString (p1);
			const string __id = "setUserProperty.(Ljava/lang/String;Ljava/lang/String;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0_);
				__args [1] = new JniArgumentValue (p1_);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				JNIEnv.DeleteLocalRef (p0_);
				JNIEnv.DeleteLocalRef (p1_);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='startNewSession' and count(parameter)=0]"
		[Register ("startNewSession", "()V", "")]
		public static unsafe void StartNewSession ()
		{
			// No-argument forwarder; any session bookkeeping happens in Java.
			const string __id = "startNewSession.()V";
			try {
				_members.StaticMethods.InvokeVoidMethod (__id, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='startWithConfiguration' and count(parameter)=1 and parameter[1][@type='com.caldetra.datamodel.UXConfig']]"
		[Register ("startWithConfiguration", "(Lcom/caldetra/datamodel/UXConfig;)V", "")]
		public static unsafe void StartWithConfiguration (global::Com.Caldetra.Datamodel.UXConfig p0)
		{
			const string __id = "startWithConfiguration.(Lcom/caldetra/datamodel/UXConfig;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// UXConfig is taken as a bound class rather than an interface, so its Handle is
				// read directly with no cast; null is sent as IntPtr.Zero.
				__args [0] = new JniArgumentValue (p0 == null ? IntPtr.Zero : p0.Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// Keeps the configuration wrapper reachable until Java has received its handle.
				GC.KeepAlive (p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='startWithKey' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("startWithKey", "(Ljava/lang/String;)V", "")]
		public static unsafe void StartWithKey (string p0)
		{
			// One-string startWithKey form; the two-string overload below adds a second string in
			// slot 1.
			var p0_ = JNIEnv.NewString (p0);
			const string __id = "startWithKey.(Ljava/lang/String;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0_);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				JNIEnv.DeleteLocalRef (p0_);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='startWithKey' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
		[Register ("startWithKey", "(Ljava/lang/String;Ljava/lang/String;)V", "")]
		public static unsafe void StartWithKey (string p0, string p1)
		{
			// Two strings in signature order: p0 in slot 0, p1 in slot 1. Both references are
			// freed in the finally.
			var p0_ = JNIEnv.NewString (p0);
			var p1_ = JNIEnv.NewString (p1);
			const string __id = "startWithKey.(Ljava/lang/String;Ljava/lang/String;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0_);
				__args [1] = new JniArgumentValue (p1_);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				JNIEnv.DeleteLocalRef (p0_);
				JNIEnv.DeleteLocalRef (p1_);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='stopApplicationAndUploadData' and count(parameter)=0]"
		[Register ("stopApplicationAndUploadData", "()V", "")]
		public static unsafe void StopApplicationAndUploadData ()
		{
			// No-argument forwarder, distinct from StopSessionAndUploadData only in the Java
			// method it names.
			const string __id = "stopApplicationAndUploadData.()V";
			try {
				_members.StaticMethods.InvokeVoidMethod (__id, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='stopSessionAndUploadData' and count(parameter)=0]"
		[Register ("stopSessionAndUploadData", "()V", "")]
		public static unsafe void StopSessionAndUploadData ()
		{
			// No-argument forwarder to its own Java method.
			const string __id = "stopSessionAndUploadData.()V";
			try {
				_members.StaticMethods.InvokeVoidMethod (__id, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='tagScreenName' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("tagScreenName", "(Ljava/lang/String;)V", "")]
		public static unsafe void TagScreenName (string p0)
		{
			// Single-string forwarder with the usual local-reference cleanup.
			var p0_ = JNIEnv.NewString (p0);
			const string __id = "tagScreenName.(Ljava/lang/String;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0_);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				JNIEnv.DeleteLocalRef (p0_);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='tagUsersName' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("tagUsersName", "(Ljava/lang/String;)V", "")]
		public static unsafe void TagUsersName (string p0)
		{
			// Same marshalling as TagScreenName, sent to a different Java method.
			var p0_ = JNIEnv.NewString (p0);
			const string __id = "tagUsersName.(Ljava/lang/String;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0_);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				JNIEnv.DeleteLocalRef (p0_);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='unOccludeSensitiveView' and count(parameter)=1 and parameter[1][@type='android.view.View']]"
		[Register ("unOccludeSensitiveView", "(Landroid/view/View;)V", "")]
		public static unsafe void UnOccludeSensitiveView (global::Android.Views.View p0)
		{
			// Sends the view's handle exactly as OccludeSensitiveView does. Matching the two calls
			// is left to Java, so passing the same View object identifies the same Java view.
			const string __id = "unOccludeSensitiveView.(Landroid/view/View;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				GC.KeepAlive (p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='urlForCurrentSession' and count(parameter)=0]"
		[Register ("urlForCurrentSession", "()Ljava/lang/String;", "")]
		public static unsafe string UrlForCurrentSession ()
		{
			const string __id = "urlForCurrentSession.()Ljava/lang/String;";
			try {
				// The Java string arrives as a local reference. GetString with TransferLocalRef
				// reads it into a managed string and takes ownership of the reference, so the
				// method needs no cleanup of its own.
				return JNIEnv.GetString (_members.StaticMethods.InvokeObjectMethod (__id, null).Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldetra.xamarin']/class[@name='XamarinAPI']/method[@name='urlForCurrentUser' and count(parameter)=0]"
		[Register ("urlForCurrentUser", "()Ljava/lang/String;", "")]
		public static unsafe string UrlForCurrentUser ()
		{
			const string __id = "urlForCurrentUser.()Ljava/lang/String;";
			try {
				// Same return path as UrlForCurrentSession: the local string reference is read and
				// released inside GetString.
				return JNIEnv.GetString (_members.StaticMethods.InvokeObjectMethod (__id, null).Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}
	}
}
