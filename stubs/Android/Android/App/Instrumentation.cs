// Stand-in for Mono.Android's Android.App.Instrumentation: the system's side of an activity, used by the process start
// to drive the lifecycle (CallActivityOnCreate, ...). Permission requests of the activities it drives are raised as
// PermissionsRequested; whoever plays the user answers with Activity.OnRequestPermissionsResult.
using System;
using Android.OS;

namespace Android.App
{
    public class Instrumentation
    {
        /// <summary>An activity asked for permissions (activity, permissions, request code).</summary>
        public event Action<Activity, string[], int> PermissionsRequested;

        public void CallActivityOnCreate(Activity activity, Bundle icicle)
        {
            if (activity == null)
                throw new ArgumentNullException(nameof(activity));
            activity.Instrumentation = this;
            activity.PerformCreate(icicle);
        }

        public void CallActivityOnStart(Activity activity)
        {
            activity.PerformStart();
        }

        public void CallActivityOnDestroy(Activity activity)
        {
            activity.PerformDestroy();
        }

        internal void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            // With no subscriber the request is never answered; Android would show its dialog and
            // then report the result.
            PermissionsRequested?.Invoke(activity, permissions, requestCode);
        }
    }
}
