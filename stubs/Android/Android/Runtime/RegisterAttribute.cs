// Stand-in for Mono.Android's Android.Runtime.RegisterAttribute: the Java name of a bound type or member (a class as
// "pkg/Class", a method or constructor with its JNI signature). In this stand-in it also names the Java side: a type of
// this assembly marked [Register("pkg/Class")] is that Java class (see Java.Interop.JavaVM).
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Constructor | AttributeTargets.Method
        | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public RegisterAttribute(string name, string signature, string connector)
            : this(name)
        {
            Signature = signature;
        }

        public string Name { get; }

        public string Signature { get; }

        public bool DoNotGenerateAcw { get; set; }
    }
}
