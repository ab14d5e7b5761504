/*
 * Hosts a main content area, a menu area and a popup on one Xamarin.Forms page. Through
 * one-way-to-source bindable properties it hands a bound source two callbacks: one replaces the
 * main content and one shows a popup. Both content setters tell outgoing and incoming
 * ElasticViewBase views that they are disappearing or appearing. The page's own appearing and
 * disappearing are passed on to AppPopup.
 */
using Quavatia.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavatia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// OneWayToSource pushes the page's delegate out to the bound source; the source cannot
        /// overwrite it.
        /// </summary>
        public static readonly BindableProperty SetContentActionProperty = BindableProperty.Create(nameof(SetContentAction), typeof(System.Action<View>), typeof(MainPage), default(System.Action<View>), BindingMode.OneWayToSource);
        public static readonly BindableProperty SetPopupActionProperty = BindableProperty.Create(nameof(SetPopupAction), typeof(PopupCapableContentView.PopupSetAction), typeof(MainPage), default(PopupCapableContentView.PopupSetAction), BindingMode.OneWayToSource);
        private System.Action OnPopupInvisibleAction;
        private PopupView Popup { get; set; } = new PopupView();

        public MainPage()
        {
            InitializeComponent();

            // Routed through the Content setter below, so the appearing and disappearing hooks
            // still fire.
            SetContentAction = new System.Action<View>((view) => Content = view);
            SetPopupAction = new PopupCapableContentView.PopupSetAction((view, action, shouldRemainOnTop) =>
            {
                // View, callback and the on-top flag reach AppPopup unchanged.
                AppPopup.SetPopupAction(view, action, shouldRemainOnTop);
            });
        }
        
        public View MenuView
        {
            get => _MenuView;
            // Views that are not ElasticViewBase are swapped without any notification.
            set
            {
                (_MenuView.Content as ElasticViewBase)?.OnDisappearing();
                _MenuView.Content = value;
                (_MenuView.Content as ElasticViewBase)?.OnAppearing();
            }
        }

        /// <summary>
        /// This hides ContentPage.Content, so only references typed as MainPage reach
        /// MainContentView; the base type still sees the page root.
        /// </summary>
        public View Content
        {
            get => MainContentView.Content;
            set
            {
                (MainContentView.Content as ElasticViewBase)?.OnDisappearing();
                MainContentView.Content = value;
                (MainContentView.Content as ElasticViewBase)?.OnAppearing();
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Disappearing runs first, so AppPopup's appearing logic always follows a teardown.
            AppPopup?.OnDisappearing();
            AppPopup?.OnAppearing();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // The popup stays in this state until the page appears again.
            AppPopup?.OnDisappearing();
        }

        public System.Action<View> SetContentAction
        {
            get
            {
                return (System.Action<View>)GetValue(SetContentActionProperty);
            }
            set
            {
                SetValue(SetContentActionProperty, value);
            }
        }

        public PopupCapableContentView.PopupSetAction SetPopupAction
        {
            get
            {
                return (PopupCapableContentView.PopupSetAction)GetValue(SetPopupActionProperty);
            }
            set
            {
                SetValue(SetPopupActionProperty, value);
            }
        }
    }
}
