/*
 * Supplies the JNI member cache that the occlusion invoker uses to resolve its Java interface
 * class.
 */
using Android.Runtime;
using Java.Interop;

namespace Com.Caldetra.Datamodel {
	internal partial class IUXCamOcclusionInvoker {
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/caldetra/datamodel/CaldeTraOcclusion", typeof (IUXCamOcclusionInvoker));
	}
}
