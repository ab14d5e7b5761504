// Stand-in for Mono.Android's Android.Runtime.JNINativeWrapper: the delegate that Java calls for a managed method. On a
// phone it guards the call for Java's sake; here Java and .NET share one stack, so the delegate is handed back as it is.
using System;

namespace Android.Runtime
{
    public static class JNINativeWrapper
    {
        public static Delegate CreateDelegate(Delegate dlg) => dlg;
    }
}
