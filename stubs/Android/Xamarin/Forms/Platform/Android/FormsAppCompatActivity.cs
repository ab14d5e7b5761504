// Stand-in for Xamarin.Forms.Platform.Android: FormsAppCompatActivity, the activity that shows a Xamarin.Forms
// Application. LoadApplication makes the application current, shows its MainPage (every element of the shown page gets a
// renderer, see Platform) and starts it.
using System;
using System.ComponentModel;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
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
                Platform.Show(application.MainPage);
            // Start is sent at once here; Xamarin.Forms sends it later, when the activity starts.
            application.SendStart();
        }

        private void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage) && application.MainPage != null)
                Platform.Show(application.MainPage);
        }
    }
}
