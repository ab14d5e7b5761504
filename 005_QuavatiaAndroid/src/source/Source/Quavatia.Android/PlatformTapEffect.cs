/*
 * The assembly attributes register this effect as "Quavatia.TapEffect", the name the shared effect
 * resolves to on Android. Attaching subscribes to the native container's Touch event and detaching
 * unsubscribes. Each touch is then mapped, by its action, to one of the commands attached to the
 * element.
 */
using System;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using TapEffect = Quavatia.Effects.TapEffect;

[assembly: ResolutionGroupName("Quavatia")]
[assembly: ExportEffect(typeof(Quavatia.Droid.PlatformTapEffect), "TapEffect")]

namespace Quavatia.Droid
{
    /// <summary>
    /// The Android part of TapEffect: the touches of the view go to the Down, Up and Cancelled commands attached to it,
    /// while its enablement check allows.
    /// </summary>
    public class PlatformTapEffect : PlatformEffect
    {
        /// <summary>
        /// This is kept so OnDetached unsubscribes from the same native view it subscribed to.
        /// </summary>
        global::Android.Views.View touchedView;

        protected override void OnAttached()
        {
            touchedView = Container;
            if (touchedView != null)
                touchedView.Touch += OnTouch;
        }

        protected override void OnDetached()
        {
            if (touchedView != null)
                touchedView.Touch -= OnTouch;
            touchedView = null;
        }

        void OnTouch(object sender, global::Android.Views.View.TouchEventArgs e)
        {
            var element = Element;
            var isEnabled = element == null ? null : TapEffect.GetCheckEnablementFunc(element);
            // With no element, or with an enablement check that returns false, the touch is left
            // unhandled so other listeners get it; a missing check counts as enabled.
            if (element == null || (isEnabled != null && !isEnabled()))
            {
                e.Handled = false;
                return;
            }

            Command command;
            switch (e.Event.Action)
            {
                case MotionEventActions.Down:
                    command = TapEffect.GetDownCommand(element);
                    break;
                case MotionEventActions.Up:
                    command = TapEffect.GetUpCommand(element);
                    break;
                case MotionEventActions.Cancel:
                    command = TapEffect.GetCancelledCommand(element);
                    break;
                // Move and other actions run no command but are still consumed below.
                default:
                    command = null;
                    break;
            }

            // Commands run with a null parameter, and only when CanExecute(null) allows it.
            if (command != null && command.CanExecute(null))
                command.Execute(null);
            // Consuming every touch, Down included, is what makes Android keep sending this
            // listener the rest of the gesture, so the Up or Cancel command can fire.
            e.Handled = true;
        }
    }
}
