// Stand-in for Mono.Android's Android.App.Activity: the lifecycle callbacks the system makes (driven here by
// Instrumentation), the package it belongs to, permission requests (handed to the system, which answers through
// OnRequestPermissionsResult) and activities started for a result (the system's settings screens: they return at once,
// cancelled, as when the user comes straight back).
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
    public class Activity : Context
    {
        internal Instrumentation Instrumentation { get; set; }

        public Context ApplicationContext => Application.Context;

        public PackageManager PackageManager => PackageManager.Instance;

        /// <summary>The package is named after the assembly of the app's activity, in lower case.</summary>
        public string PackageName
        {
            get
            {
                var assembly = GetType().Assembly;
                PackageManager.Instance.Install(assembly);
                return PackageManager.PackageNameOf(assembly);
            }
        }

        public void RequestPermissions(string[] permissions, int requestCode)
        {
            Instrumentation?.RequestPermissions(this, permissions, requestCode);
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Application.SynchronizationContext.Post(_ => OnActivityResult(requestCode, Result.Canceled, null), null);
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        internal void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        internal void PerformStart() => OnStart();

        internal void PerformDestroy() => OnDestroy();
    }
}
