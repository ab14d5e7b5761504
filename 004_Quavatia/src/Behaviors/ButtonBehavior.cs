/*
 * Turns a plain view into a button. On attach it adds a tap effect, resolved by name, and gives it
 * commands that route up, down, hover and cancel signals into one handler. That handler raises a
 * touch event and moves the view between the Normal, Pressed and MouseOver visual states. It runs
 * the pressed command only on an up that follows a down. Enablement combines IsEnabled with the
 * command's CanExecute, and a CanExecuteChanged subscription keeps the Disabled state in step with
 * the command. The effect asks the same enablement check before it reacts.
 */
using System;

using Xamarin.Forms;

using Quavatia.Effects;

namespace Quavatia.Behaviors
{
    /// <summary>
    /// Only for buttons APP prupouses, not for general use.
    /// </summary>
    public class ButtonBehavior : Behavior
    {
        /// <summary>
        /// Raised for every touch signal while the button is really enabled, before the visual
        /// state changes.
        /// </summary>
        public event TouchActionEventHandler OnTouchedAction;

        /// <summary>
        /// Raised after each visual state switch, once CurrentState already holds the new name.
        /// </summary>
        public event EventHandler VisualStateChanged;

        /// <summary>
        /// The attached view; SetVisualState does nothing while it is still null.
        /// </summary>
        View View;

        /// <summary>
        /// Set by a down and cleared by an up or a cancel, so the command fires only when a down
        /// and an up both arrive; an up after a cancel only resets the state.
        /// </summary>
        bool WasPreviouslyDownPressed;

        #region BindableProperty declaration

        /// <summary>
        /// Triggers when the final user interaction happens,
        /// and the button is still on touch.
        /// </summary>
        public static readonly BindableProperty PressedCommandProperty =
            BindableProperty.Create(nameof(PressedCommand), typeof(Command), typeof(ButtonBehavior), propertyChanged: PressedCommandChanged);

        /// <summary>
        /// Parameter passed to the pressed command.
        /// </summary>
        public static readonly BindableProperty PressedCommandParameterProperty =
            BindableProperty.Create(nameof(PressedCommandParameter), typeof(object), typeof(ButtonBehavior));

        /// <summary>
        /// Determines visual state.
        /// </summary>
        public static readonly BindableProperty IsEnabledProperty =
            BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(ButtonBehavior), true, propertyChanged: IsEnabledChanged);

        #endregion BindableProperty declaration

        #region Class members

        public Command PressedCommand
        {
            get { return (Command)GetValue(PressedCommandProperty); }
            set { SetValue(PressedCommandProperty, value); }
        }

        public object PressedCommandParameter
        {
            get { return GetValue(PressedCommandParameterProperty); }
            set { SetValue(PressedCommandParameterProperty, value); }
        }

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        /// <summary>
        /// Name of the last state passed to the visual state manager; it stays null until the first
        /// state change.
        /// </summary>
        public string CurrentState { get; protected set; }

        #endregion Class members

        #region Overrides

        protected override void OnAttachedTo(BindableObject bindable)
        {
            base.OnAttachedTo(bindable);
            // The behavior expects a View; any other bindable leaves View null and the next line
            // throws.
            View = bindable as View;
            // Copying the view's binding context lets bindings on the behavior (command,
            // parameter, IsEnabled) resolve against the same source as the view.
            View.BindingContextChanged += OnBindingContextChanged;
            View.Effects.Add(Effect.Resolve("Quavatia.TapEffect"));
            TapEffect.SetUpCommand(View, new Command(() => { HandleTouchAction(TouchAction.Up); }));
            TapEffect.SetDownCommand(View, new Command(() => { HandleTouchAction(TouchAction.Down); }));
            TapEffect.SetHoverEnterCommand(View, new Command(() => { HandleTouchAction(TouchAction.HoverEnter); }));
            TapEffect.SetHoverExitCommand(View, new Command(() => { HandleTouchAction(TouchAction.HoverExit); }));
            TapEffect.SetCancelledCommand(View, new Command(() => { HandleTouchAction(TouchAction.Cancelled); }));
            // The effect gets a callback rather than a fixed value, so enablement is checked at
            // the moment of each touch.
            TapEffect.SetCheckEnablementFunc(View, new Func<bool>(() => { return IsReallyEnabled; }));
        }

        void OnBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = View.BindingContext;
        }

        protected override void OnDetachingFrom(BindableObject bindable)
        {
            base.OnDetachingFrom(bindable);
            View.Effects.Clear();
            // Only the current command is unsubscribed here; earlier commands were unsubscribed
            // when PressedCommand changed.
            if (PressedCommand != null) PressedCommand.CanExecuteChanged -= OnCommandCanExecuteChanged;
        }

        #endregion Overrides

        #region Local functions

        void SetVisualState(string state)
        {
            if (View != null)
            {
                CurrentState = state;
                VisualStateManager.GoToState(View, state);
                VisualStateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        void HandleTouchAction(TouchAction action)
        {
            // When disabled, touches are ignored entirely: no event, no state change, and
            // WasPreviouslyDownPressed keeps its value.
            if (IsReallyEnabled)
            {
                OnTouchedAction?.Invoke(this, new TouchEventArgs(action));
                switch (action)
                {
                    case TouchAction.Up:
                        SetVisualState("Normal");
                        // Example: down then up runs the command once, while hover enter then up
                        // only returns to Normal because the flag is false.
                        if(WasPreviouslyDownPressed) PressedCommand?.Execute(PressedCommandParameter);
                        WasPreviouslyDownPressed = false;
                        break;

                    case TouchAction.Down:
                        WasPreviouslyDownPressed = true;
                        SetVisualState("Pressed");
                        break;

                    case TouchAction.HoverEnter:
                        SetVisualState("MouseOver");
                        break;

                    case TouchAction.HoverExit:
                        SetVisualState("Normal");
                        break;

                    case TouchAction.Cancelled:
                        WasPreviouslyDownPressed = false;
                        SetVisualState("Normal");
                        break;
                }
            }
        }

        //* Utility region *//
        bool IsReallyEnabled => IsEnabled && (PressedCommand?.CanExecute(PressedCommandParameter) ?? true);

        /// <summary>
        /// IsReallyEnabled, mapped here to Normal or Disabled, treats a null command as executable;
        /// with IsEnabled true and CanExecute false the result is Disabled.
        /// </summary>
        void UpdateAvailability() =>
             SetVisualState(IsReallyEnabled ? "Normal" : "Disabled");

        /// <summary>
        /// Refreshes the Normal or Disabled state each time the command signals a CanExecute
        /// change.
        /// </summary>
        void OnCommandCanExecuteChanged(object sender, EventArgs e) => UpdateAvailability();

        /// <summary>
        /// Moves the CanExecuteChanged subscription from the old command to the new one, then calls
        /// ChangeCanExecute so the visual state is refreshed at once for the new command.
        /// </summary>
        static void PressedCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var oldCommand = oldValue as Command;
            if(oldCommand != null)
            {
                oldCommand.CanExecuteChanged -= (bindable as ButtonBehavior).OnCommandCanExecuteChanged;
            }

            var newCommand = newValue as Command;
            if(newCommand != null)
            {
                newCommand.CanExecuteChanged += (bindable as ButtonBehavior).OnCommandCanExecuteChanged;
                newCommand.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Runs on each IsEnabled change and recomputes Normal or Disabled.
        /// </summary>
        static void IsEnabledChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as ButtonBehavior)?.UpdateAvailability();
        }
        #endregion Local functions

        /// <summary>
        /// Tells OnTouchedAction handlers which touch signal fired.
        /// </summary>
        public class TouchEventArgs : EventArgs
        {
            public TouchAction Action { get; }

            public TouchEventArgs(TouchAction action) => Action = action;
        }
        public delegate void TouchActionEventHandler(object sender, TouchEventArgs e);
    }
}
