/*
 * Adds properties to UXConfig that get and set its Java instance fields a, b, c, d and f directly
 * through JNI, each found by a "name.descriptor" string. Getters of object fields hand the
 * returned local reference to the new wrapper. Setters make a temporary local reference for the
 * value, store it, and delete it in finally, because the Java field holds its own reference.
 */
using Android.Runtime;
using System;
using System.Collections;
using Java.Interop;

namespace Com.Caldetra.Datamodel {
	public partial class UXConfig {
		[Register ("a")]
		public IList A {
			get {
				// The part after the dot is the JNI type signature, and it must match the Java
				// field's declared type for the lookup to succeed.
				const string __id = "a.Ljava/util/List;";
				var __v = _members.InstanceFields.GetObjectValue (__id, this);
				return JavaList.FromJniHandle (__v.Handle, JniHandleOwnership.TransferLocalRef);
			} set {
				const string __id = "a.Ljava/util/List;";
				IntPtr native_value = JavaList.ToLocalJniHandle (value);
				try {
					_members.InstanceFields.SetValue (__id, this, new JniObjectReference (native_value));
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}
		
		[Register ("b")]
		public string B {
			get {
				const string __id = "b.Ljava/lang/String;";
				var __v = _members.InstanceFields.GetObjectValue (__id, this);
				return JNIEnv.GetString (__v.Handle, JniHandleOwnership.TransferLocalRef);
			} set {
				const string __id = "b.Ljava/lang/String;";
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					_members.InstanceFields.SetValue (__id, this, new JniObjectReference (native_value));
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}
		
		[Register ("c")]
		public bool C {
			get {
				const string __id = "c.Z";
				// Boolean fields are primitives, so no references are made or freed.
				return _members.InstanceFields.GetBooleanValue (__id, this);
			}
			set {
				const string __id = "c.Z";
				_members.InstanceFields.SetValue (__id, this, value);
			}
		}
		
		[Register ("d")]
		public Com.Caldetra.Datamodel.UXConfig.MultiSessionRecordStatus D {
			get {
				const string __id = "d.Lcom/caldetra/datamodel/UXConfig$MultiSessionRecordStatus;";
				// The stored Java enum constant is wrapped as the nested MultiSessionRecordStatus
				// type.
				var __v = _members.InstanceFields.GetObjectValue (__id, this);
				return global::Java.Lang.Object.GetObject<Com.Caldetra.Datamodel.UXConfig.MultiSessionRecordStatus> (__v.Handle, JniHandleOwnership.TransferLocalRef);
			} set {
				const string __id = "d.Lcom/caldetra/datamodel/UXConfig$MultiSessionRecordStatus;";
				IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
				try {
					_members.InstanceFields.SetValue (__id, this, new JniObjectReference (native_value));
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		[Register ("f")]
		public bool F {
			get {
				const string __id = "f.Z";
				return _members.InstanceFields.GetBooleanValue (__id, this);
			}
			set {
				const string __id = "f.Z";
				_members.InstanceFields.SetValue (__id, this, value);
			}
		}
	}
}
