// Stand-in for Mono.Android's Android.Runtime.JValue: one argument of a JNIEnv call, laid out as JNI's jvalue (the same
// eight bytes as Java.Interop.JniArgumentValue).
using System;
using System.Runtime.InteropServices;

namespace Android.Runtime
{
    [StructLayout(LayoutKind.Explicit, Size = 8)]
    public struct JValue
    {
        [FieldOffset(0)]
        private readonly IntPtr reference;

        public JValue(IntPtr value)
        {
            reference = value;
        }
    }
}
