// Stand-in for Mono.Android's Java.Lang.Object: the base of every Java peer. The stand-in's own Android types are plain
// .NET objects; a bound Java class's peer (001's bindings) holds a global JNI reference to its Java object in the
// in-process Java VM (Java.Interop.JavaVM), and GetObject hands back the peer of a Java object (or makes one). A Java
// array handed back as an Object (SparseArray.ValueAt) converts back to byte[] through the explicit operator.
using System;
using System.Reflection;
using Android.Runtime;
using Java.Interop;

namespace Java.Lang
{
    public class Object : IDisposable, IJavaObject, IJavaPeerable
    {
        private static readonly JniPeerMembers members = new XAPeerMembers("java/lang/Object", typeof(Object));

        private IntPtr handle;

        public Object()
        {
        }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            SetHandle(handle, transfer);
        }

        public Class Class => new Class(GetType());

        public IntPtr Handle => handle;

        public JniObjectReference PeerReference => new JniObjectReference(handle);

        public virtual JniPeerMembers JniPeerMembers => members;

        protected virtual IntPtr ThresholdClass => JniPeerMembers.JniPeerType.PeerReference.Handle;

        protected virtual Type ThresholdType => JniPeerMembers.ManagedPeerType;

        public static explicit operator byte[](Object value)
        {
            if (value is null)
            {
                return null;
            }
            if (value is ByteArray array)
            {
                return (byte[])array.Bytes.Clone();
            }
            throw new InvalidCastException($"{value.GetType().FullName} is not a Java byte array.");
        }

        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer)
            where T : class, IJavaObject
        {
            return (T)(object)GetObject(handle, transfer, typeof(T));
        }

        public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer)
            where T : class, IJavaObject
        {
            return GetObject<T>(handle, transfer);
        }

        /// <summary>The peer of the Java object: the one it has, or a new one of the type (an interface's Invoker).</summary>
        internal static Object GetObject(IntPtr handle, JniHandleOwnership transfer, Type type)
        {
            var target = JavaVM.Target(handle);
            var peer = target as Object ?? (target == null ? null : JavaVM.PeerOf(target));
            if (peer == null && target != null)
            {
                var peerType = type.IsInterface ? type.Assembly.GetType(type.FullName + "Invoker", true) : type;
                return (Object)Activator.CreateInstance(peerType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                    null, new object[] { handle, transfer }, null);
            }
            if (transfer == JniHandleOwnership.TransferLocalRef)
            {
                JNIEnv.DeleteLocalRef(handle);
            }
            return peer;
        }

        /// <summary>Makes this the peer of the Java object: keeps a global reference to it and takes over a local one.</summary>
        protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
        {
            handle = JNIEnv.NewGlobalRef(value);
            if (transfer == JniHandleOwnership.TransferLocalRef)
            {
                JNIEnv.DeleteLocalRef(value);
            }
            if (handle != IntPtr.Zero)
            {
                JavaVM.AddPeer(JavaVM.Target(handle), this);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            if (handle != IntPtr.Zero)
            {
                JavaVM.RemovePeer(JavaVM.Target(handle), this);
                JNIEnv.DeleteGlobalRef(handle);
                handle = IntPtr.Zero;
            }
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    /// <summary>
    /// A Java byte[] seen as a Java.Lang.Object.
    /// </summary>
    internal sealed class ByteArray : Object
    {
        internal ByteArray(byte[] bytes) => Bytes = bytes ?? new byte[0];

        internal byte[] Bytes { get; }
    }
}
