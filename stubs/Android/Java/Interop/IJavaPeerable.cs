// Stand-in for Java.Interop's IJavaPeerable: a managed peer, reached through its JNI reference.
using System;

namespace Java.Interop
{
    public interface IJavaPeerable : IDisposable
    {
        JniObjectReference PeerReference { get; }
    }
}
