/*
 * Holds the state shared by popups: visibility, curtain style and a CurtainTouchedCommand that can
 * run only while CancelOnCurtainTouch is true. By default touching the curtain hides the popup,
 * and subclasses can override OnCurtainTouched to change that.
 */
using Quavatia.CustomControls;
using Quavatia.Styles;
using Quavatia.Util;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Quavatia.ViewModels
{
    public class PopupViewModelBase: ViewModelBase
    {
        private bool _CancelOnCurtainTouch;

        private bool _IsVisible = true;

        public PopupViewModelBase()
        {
            CurtainTouchedCommand = new Command(async () => await OnCurtainTouched(), () => CancelOnCurtainTouch);
        }
        public bool IsVisible
        {
            get => _IsVisible;
            set
            {
                if (value == _IsVisible)
                {
                    return;
                }
                // Both the field write and the notification are posted to the main thread, so
                // reading IsVisible right after setting it can still return the old value.
                Device.BeginInvokeOnMainThread(() =>
                {
                    _IsVisible = value;
                    OnPropertyChanged(nameof(IsVisible));
                });
            }
        }

        private Xamarin.Forms.Style _CurtainStyle = BoxViewStyles.BlueCurtain;
        public Xamarin.Forms.Style CurtainStyle
        {
            get => _CurtainStyle;
            set
            {
                if (value == _CurtainStyle)
                {
                    return;
                }
                _CurtainStyle = value;
                OnPropertyChanged(nameof(CurtainStyle));
            }
        }

        public bool CancelOnCurtainTouch
        {
            get => _CancelOnCurtainTouch;
            set
            {
                if (value == _CancelOnCurtainTouch)
                {
                    return;
                }
                _CancelOnCurtainTouch = value;
                // Refreshing CanExecute lets the bound curtain enable or disable its tap handling
                // as soon as the flag flips.
                CurtainTouchedCommand.ChangeCanExecute();
                OnPropertyChanged(nameof(CancelOnCurtainTouch));
            }
        }

        public Command CurtainTouchedCommand { get; }

        /// <summary>
        /// The default response hides the popup and completes at once.
        /// </summary>
        protected virtual Task OnCurtainTouched()
        {
            IsVisible = false;
            return Task.CompletedTask;
        }

    }
}
