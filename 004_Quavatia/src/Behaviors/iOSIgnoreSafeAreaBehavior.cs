/*
 * Sets a view's margin from the main page's safe area insets through attached properties, on iOS.
 * It applies positive insets to keep content inside the safe area, or negative ones when Ignore is
 * true to pull it past the edges. Setting either property attaches a behavior to the view, or
 * recomputes the margin if one is already attached. The attached behavior recomputes the margin on
 * each property change of the view, and sides listed in Exceptions get zero.
 */
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;

namespace Quavatia.Behaviors
{
    public class iOSIgnoreSafeAreaBehavior : Behavior
    {
        /// <summary>
        /// Nullable with a null default; GetIgnore reads null as false, so an unset Ignore still
        /// applies positive insets.
        /// </summary>
        public static readonly BindableProperty IgnoreProperty = BindableProperty
            .CreateAttached("Ignore", typeof(bool?),
            typeof(iOSIgnoreSafeAreaBehavior), defaultValue: null, propertyChanged: AddOrModifyBehavior);

        /// <summary>
        /// defaultValueCreator gives each view its own empty list, so GetExceptions returns a list
        /// rather than null when unset.
        /// </summary>
        public static readonly BindableProperty ExceptionsProperty = BindableProperty
            .CreateAttached("Exceptions", typeof(List<SideExceptions>),
            typeof(iOSIgnoreSafeAreaBehavior), defaultValue: null, propertyChanged: AddOrModifyBehavior,
            defaultValueCreator: b => new List<SideExceptions>());

        View View;

        protected override void OnAttachedTo(BindableObject bindable)
        {
            base.OnAttachedTo(bindable);
            View = bindable as View;
            // The subscription is iOS-only; elsewhere the margin changes only when
            // AddOrModifyBehavior finds the behavior already attached.
            if (Device.RuntimePlatform == Device.iOS) View.PropertyChanged += OnViewPropertyChanged;
        }

        public void UpdateMarginValues()
        {
            if (Application.Current.MainPage != null)
            {
                // Insets come from the application's main page, not from the page that holds the
                // view.
                Thickness sides = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(Application.Current.MainPage.On<iOS>());
                List<SideExceptions> exceptions = GetExceptions(View);
                // Example: insets 0, 44, 0, 34 with Bottom listed become 0, 44, 0, 0.
                foreach (var ex in exceptions)
                {
                    switch (ex)
                    {
                        case SideExceptions.Left: sides.Left = 0; break;
                        case SideExceptions.Right: sides.Right = 0; break;
                        case SideExceptions.Top: sides.Top = 0; break;
                        case SideExceptions.Bottom: sides.Bottom = 0; break;
                    }
                }

                // Continuing the example, Ignore true gives a margin of 0, -44, 0, 0 and false
                // gives 0, 44, 0, 0.
                if (GetIgnore(View))
                    View.Margin = new Thickness(-sides.Left, -sides.Top, -sides.Right, -sides.Bottom);
                else
                    View.Margin = new Thickness(sides.Left, sides.Top, sides.Right, sides.Bottom);
            }
        }

        void OnViewPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) => UpdateMarginValues();

        protected override void OnDetachingFrom(BindableObject bindable)
        {
            base.OnDetachingFrom(bindable);
            if (Device.RuntimePlatform == Device.iOS) View.PropertyChanged -= OnViewPropertyChanged;
        }

        public static bool GetIgnore(BindableObject bindable) => (bool?)bindable.GetValue(IgnoreProperty) ?? false;

        public static void SetIgnore(BindableObject bindable, bool? value) => bindable.SetValue(IgnoreProperty, value);

        public static List<SideExceptions> GetExceptions(BindableObject bindable) => (List<SideExceptions>)bindable.GetValue(ExceptionsProperty);

        public static void SetExceptions(BindableObject bindable, List<SideExceptions> value) => bindable.SetValue(ExceptionsProperty, value);

        static void AddOrModifyBehavior(BindableObject bindable, object oldValue, object newValue)
        {
            // Bindables that are not views are ignored.
            if (!(bindable is View visualElement)) return;

            var currentBehavior = visualElement.Behaviors.OfType<iOSIgnoreSafeAreaBehavior>();
            // A newly added behavior computes no margin until a property of the view changes on
            // iOS.
            if (!currentBehavior.Any()) visualElement.Behaviors.Add(new iOSIgnoreSafeAreaBehavior());
            else currentBehavior.First().UpdateMarginValues();
        }
    }
}
