// Stand-in for Java.Interop's JniArgumentValue: one argument of a JNI call, laid out as JNI's jvalue (a boolean, an int
// or a reference in the same eight bytes).
using System;
using System.Runtime.InteropServices;

namespace Java.Interop
{
    [StructLayout(LayoutKind.Explicit, Size = 8)]
    public struct JniArgumentValue
    {
        [FieldOffset(0)]
        internal readonly bool Boolean;

        [FieldOffset(0)]
        internal readonly int Int32;

        [FieldOffset(0)]
        internal readonly IntPtr Reference;

        public JniArgumentValue(bool value)
            : this()
        {
            Boolean = value;
        }

        public JniArgumentValue(int value)
            : this()
        {
            Int32 = value;
        }

        public JniArgumentValue(IntPtr value)
            : this()
        {
            Reference = value;
        }
    }
}
