// Stand-in for Mono.Android's Android.Runtime.JavaList: a .NET list handed to Java as a java.util.List (a copy that the
// Java side owns), and a java.util.List handed back to .NET (the Java list itself).
using System;
using System.Collections;
using Java.Interop;

namespace Android.Runtime
{
    public static class JavaList
    {
        public static IntPtr ToLocalJniHandle(IList items) => JavaVM.NewReference(items == null ? null : new ArrayList(items));

        public static IList FromJniHandle(IntPtr handle, JniHandleOwnership transfer)
        {
            var list = (IList)JavaVM.Target(handle);
            if (transfer == JniHandleOwnership.TransferLocalRef)
            {
                JNIEnv.DeleteLocalRef(handle);
            }
            return list;
        }
    }
}
