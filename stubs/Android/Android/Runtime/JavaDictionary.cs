// Stand-in for Mono.Android's Android.Runtime.JavaDictionary: a .NET dictionary handed to Java as a java.util.Map (a copy
// that the Java side owns).
using System;
using System.Collections;
using Java.Interop;

namespace Android.Runtime
{
    public static class JavaDictionary
    {
        public static IntPtr ToLocalJniHandle(IDictionary dictionary) => JavaVM.NewReference(dictionary == null ? null : new Hashtable(dictionary));
    }
}
