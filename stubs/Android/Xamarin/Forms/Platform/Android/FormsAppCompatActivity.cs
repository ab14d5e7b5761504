// Stand-in for Xamarin.Forms.Platform.Android: FormsAppCompatActivity, the activity that shows a Xamarin.Forms
// Application. LoadApplication makes the application current, shows its MainPage (every element of the shown page gets a
// renderer, see Platform), lays it out to the window and starts it.
using System;
using System.ComponentModel;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        /// <summary>The window of the stand-in phone, in device-independent units.</summary>
        private static readonly Rectangle Window = new Rectangle(0, 0, 411, 891);

        private Application application;

        protected void LoadApplication(Application application)
        {
            if (application == null)
                throw new ArgumentNullException(nameof(application));
            if (this.application != null)
                this.application.PropertyChanged -= OnApplicationPropertyChanged;
            this.application = application;
            Application.Current = application;
            application.PropertyChanged += OnApplicationPropertyChanged;
            if (application.MainPage != null)
                Show(application.MainPage);
            application.SendStart();
        }

        private void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage) && application.MainPage != null)
                Show(application.MainPage);
        }

        private static void Show(Page page)
        {
            Platform.Show(page);
            page.Layout(Window);
        }
    }
}
