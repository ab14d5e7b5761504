// Stand-in for Mono.Android's Android.Runtime.JniHandleOwnership: whether a receiver of a JNI reference takes it over
// (and deletes the local reference) or leaves it to the caller.
namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
    }
}
