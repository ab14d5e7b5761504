/*
 * Binds a Java callback interface to .NET. The failure callback carries one Java string and the
 * success callback takes no arguments. The invoker handlers named in each Register attribute route
 * Java calls to the .NET implementation.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.internals.CaldeTra
{
    [Register ("com/caldetra/OnVerificationListener", "", "Com.internals.CaldeTra.IOnVerificationListenerInvoker")]
    public interface IOnVerificationListener : IJavaObject, IDisposable, IJavaPeerable
    {
        [Register ("onVerificationFailed", "(Ljava/lang/String;)V", "GetOnVerificationFailed_Ljava_lang_String_Handler:Com.internals.CaldeTra.IOnVerificationListenerInvoker, CaldeTra")]
        void OnVerificationFailed (string p0);

        [Register ("onVerificationSuccess", "()V", "GetOnVerificationSuccessHandler:Com.internals.CaldeTra.IOnVerificationListenerInvoker, CaldeTra")]
        void OnVerificationSuccess ();
    }
} // namespace Com.internals.CaldeTra
