// Stand-in for Mono.Android's Android.Runtime.JNIEnv: the JNI calls of Xamarin.Android's binding code, answered by the
// in-process Java VM of this stand-in (Java.Interop.JavaVM): strings and objects under local and global references,
// classes, method ids, calls and object creation.
using System;
using Java.Interop;

namespace Android.Runtime
{
    public static unsafe class JNIEnv
    {
        public static IntPtr NewString(string text) => JavaVM.NewReference(text);

        public static string GetString(IntPtr value, JniHandleOwnership transfer)
        {
            var text = (string)JavaVM.Target(value);
            if (transfer == JniHandleOwnership.TransferLocalRef)
            {
                DeleteLocalRef(value);
            }
            return text;
        }

        public static void DeleteLocalRef(IntPtr value) => JavaVM.DeleteReference(value);

        public static IntPtr NewGlobalRef(IntPtr value) => JavaVM.NewReference(JavaVM.Target(value));

        public static void DeleteGlobalRef(IntPtr value) => JavaVM.DeleteReference(value);

        public static IntPtr ToLocalJniHandle(IJavaObject value) => value == null ? IntPtr.Zero : JavaVM.NewReference(JavaVM.Target(value.Handle));

        public static IntPtr GetObjectClass(IntPtr jobject) => JavaVM.NewReference(JavaVM.ClassOf(JavaVM.Target(jobject)));

        public static bool IsInstanceOf(IntPtr obj, IntPtr clazz) => ((JavaVM.JavaClass)JavaVM.Target(clazz)).Type.IsInstanceOfType(JavaVM.Target(obj));

        public static string GetClassNameFromInstance(IntPtr jobject) => JavaVM.ClassOf(JavaVM.Target(jobject)).Name.Replace('/', '.');

        public static IntPtr GetMethodID(IntPtr kls, string name, string signature) =>
            JavaVM.MethodId(((JavaVM.JavaClass)JavaVM.Target(kls)).Type, name, signature);

        public static void CallVoidMethod(IntPtr jobject, IntPtr jmethod) => CallVoidMethod(jobject, jmethod, null);

        public static void CallVoidMethod(IntPtr jobject, IntPtr jmethod, JValue* parms) =>
            JavaVM.Call(JavaVM.Method(jmethod), JavaVM.Target(jobject), (JniArgumentValue*)parms);

        public static bool CallBooleanMethod(IntPtr jobject, IntPtr jmethod) => (bool)JavaVM.Call(JavaVM.Method(jmethod), JavaVM.Target(jobject), null);

        public static IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod) =>
            JavaVM.NewReference(JavaVM.Call(JavaVM.Method(jmethod), JavaVM.Target(jobject), null));

        /// <summary>A Java array of objects as a .NET array of their managed peers.</summary>
        public static Array GetArray(IntPtr arrayPtr, JniHandleOwnership transfer, Type elementType)
        {
            if (arrayPtr == IntPtr.Zero)
            {
                return null;
            }
            var items = (System.Collections.IList)JavaVM.Target(arrayPtr);
            var result = Array.CreateInstance(elementType, items.Count);
            for (var i = 0; i < items.Count; i++)
            {
                result.SetValue(Java.Lang.Object.GetObject(JavaVM.NewReference(items[i]), JniHandleOwnership.TransferLocalRef, elementType), i);
            }
            if (transfer == JniHandleOwnership.TransferLocalRef)
            {
                DeleteLocalRef(arrayPtr);
            }
            return result;
        }

        /// <summary>Creates an instance of the Java class by the constructor of that signature.</summary>
        public static IntPtr StartCreateInstance(string jniClassName, string jniCtorSignature, JValue[] constructorParameters)
        {
            fixed (JValue* parms = constructorParameters)
            {
                return JavaVM.NewReference(JavaVM.Construct(JavaVM.FindClass(jniClassName).Type, jniCtorSignature, (JniArgumentValue*)parms));
            }
        }

        /// <summary>Nothing is left to do: StartCreateInstance ran the constructor (no Java class here waits for a managed
        /// subclass's constructor).</summary>
        public static void FinishCreateInstance(IntPtr instance, string jniCtorSignature, params JValue[] constructorParameters)
        {
        }
    }
}
