// Stand-in for Mono.Android's Android.Runtime.XAPeerMembers: the JNI members of a bound Java class, as Xamarin.Android
// builds them.
using System;
using Java.Interop;

namespace Android.Runtime
{
    public class XAPeerMembers : JniPeerMembers
    {
        public XAPeerMembers(string jniPeerTypeName, Type managedPeerType)
            : base(jniPeerTypeName, managedPeerType)
        {
        }
    }
}
