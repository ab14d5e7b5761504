// Stand-in for Java.Interop's JniType: a Java class found by its JNI name, held under a global reference.
namespace Java.Interop
{
    public sealed class JniType
    {
        public JniType(string classname)
        {
            Class = JavaVM.FindClass(classname);
            PeerReference = new JniObjectReference(JavaVM.NewReference(Class));
        }

        public JniObjectReference PeerReference { get; }

        internal JavaVM.JavaClass Class { get; }
    }
}
