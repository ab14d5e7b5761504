/*
 * Configuration view model for a device that lets the user rename it after confirming in a dialog.
 * ChangeNameCommand stores the typed text in NameNewValue and shows a popup bound to
 * ChangeNamePopup. Yes passes that stored text to Name's write command and hides the popup. Cancel
 * hides the popup and reassigns Name.Value to itself. IsEntryEnabled is true only while the device
 * is connected and not busy, and it is re-announced whenever either of those changes.
 */
using Xamarin.Forms;

namespace Quavatia.ViewModels
{
    public class QEBoosterConfigViewModel : StandAloneDeviceInfoViewModel
    {
        public QEBoosterConfigViewModel(Models.Devices.DeviceClientBase client) : base(client)
        {
            ChangeNameCommand = new Command<string>(
                (string newValue) =>
                {
                    NameNewValue = newValue;
                    // If no popup host action has been set on the app model, the null-conditional
                    // call skips this and no dialog appears, although NameNewValue is still
                    // updated.
                    App.AppModel.SetAppPopupContentAction?.Invoke(new Views.DialogPopupContent { BindingContext = ChangeNamePopup }, null, false);
                },
                (string nv) => true);
            ChangeNamePopup = new DialogPopupViewModel
            {
                TitleText = Resx.AppResources.Alert,
                MessageText = Resx.AppResources.ChangeName,
                YesText = Resx.AppResources.Yes,
                CancelText = Resx.AppResources.Cancel,
                YesCommand = new Command(() =>
                {
                    // The name written is the one stored when the dialog was opened, not any text
                    // typed afterwards.
                    Name.WriteAsyncCommand.Execute(NameNewValue);
                    ChangeNamePopup.IsVisible = false;
                }),
                CancelCommand = new Command(() =>
                {
                    ChangeNamePopup.IsVisible = false;
                    Name.Value = Name.Value;
                }),
                CancelOnCurtainTouch = true
            };
        }
        public Command<string> ChangeNameCommand { get; set; }
        public bool IsEntryEnabled => IsConnected && !IsBusy;

        private DialogPopupViewModel _ChangeName;
        public DialogPopupViewModel ChangeNamePopup
        {
            get { return _ChangeName; }
            set
            {
                if (value != _ChangeName)
                {
                    _ChangeName = value;
                    OnPropertyChanged();
                }
            }
        }

        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // IsEntryEnabled is a computed property with no setter, so its notification has to be
            // raised here whenever one of its inputs changes.
            if (propertyName.Equals(nameof(IsConnected)) || propertyName.Equals(nameof(IsBusy)))
                OnPropertyChanged(nameof(IsEntryEnabled));
        }
    }
}
