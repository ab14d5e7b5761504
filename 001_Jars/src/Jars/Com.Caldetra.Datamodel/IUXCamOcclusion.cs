/*
 * Exposes a Java interface to .NET as three read-only getters. Each Register attribute ties a
 * getter to its Java method name, its JNI signature and a handler on the named invoker type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;

namespace Com.Caldetra.Datamodel
{
    [Register ("com/caldetra/datamodel/CaldeTraOcclusion", "", "Com.Caldetra.Datamodel.IUXCamOcclusionInvoker")]
    public interface IUXCamOcclusion : IJavaObject, IDisposable, IJavaPeerable
    {
        bool ExcludeMentionedScreens {
            [Register ("getExcludeMentionedScreens", "()Z", "GetGetExcludeMentionedScreensHandler:Com.Caldetra.Datamodel.IUXCamOcclusionInvoker, CaldeTra")] get;
        }

        bool IsWithoutGesture {
            [Register ("isWithoutGesture", "()Z", "GetIsWithoutGestureHandler:Com.Caldetra.Datamodel.IUXCamOcclusionInvoker, CaldeTra")] get;
        }

        /// <summary>
        /// The IList is non-generic because the JNI signature only records java.util.List, with no
        /// element type.
        /// </summary>
        IList Screens {
            [Register ("getScreens", "()Ljava/util/List;", "GetGetScreensHandler:Com.Caldetra.Datamodel.IUXCamOcclusionInvoker, CaldeTra")] get;
        }
    }
} // namespace Com.Caldetra.Datamodel
