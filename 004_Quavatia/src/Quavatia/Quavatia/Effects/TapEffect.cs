/*
 * Declares attached commands for touch down, up, cancel, and hover enter and exit, plus an
 * enablement function, all for a platform effect to read. Unlike ShadowEffect and TooltipEffect,
 * setting these does not add the effect, so a view also needs a TapEffect in its Effects. The
 * commands are typed as Command, not ICommand, so other ICommand implementations do not fit.
 */
using System;
using Xamarin.Forms;

namespace Quavatia.Effects
{
    /// <summary>
    /// Routes the platform touch events of a view (the platform effect "Quavatia.TapEffect")
    /// to the commands attached to it.
    /// </summary>
    public class TapEffect : RoutingEffect
    {
        /// <summary>
        /// Must match the platform effect's registered group and name, or no platform effect is
        /// attached.
        /// </summary>
        public TapEffect() : base("Quavatia.TapEffect")
        {
        }

        /// <summary>
        /// Every command here defaults to null, meaning no command for that event.
        /// </summary>
        public static readonly BindableProperty UpCommandProperty =
            BindableProperty.CreateAttached("UpCommand", typeof(Command), typeof(TapEffect), null);

        public static readonly BindableProperty DownCommandProperty =
            BindableProperty.CreateAttached("DownCommand", typeof(Command), typeof(TapEffect), null);

        public static readonly BindableProperty HoverEnterCommandProperty =
            BindableProperty.CreateAttached("HoverEnterCommand", typeof(Command), typeof(TapEffect), null);

        public static readonly BindableProperty HoverExitCommandProperty =
            BindableProperty.CreateAttached("HoverExitCommand", typeof(Command), typeof(TapEffect), null);

        public static readonly BindableProperty CancelledCommandProperty =
            BindableProperty.CreateAttached("CancelledCommand", typeof(Command), typeof(TapEffect), null);

        /// <summary>
        /// Stored as a plain delegate rather than a command, with null meaning no function is
        /// attached.
        /// </summary>
        public static readonly BindableProperty CheckEnablementFuncProperty =
            BindableProperty.CreateAttached("CheckEnablementFunc", typeof(Func<bool>), typeof(TapEffect), null);

        /// <summary>
        /// The getters cast to Command, matching the declared property type.
        /// </summary>
        public static Command GetUpCommand(BindableObject view) => (Command)view.GetValue(UpCommandProperty);
        public static void SetUpCommand(BindableObject view, Command value) => view.SetValue(UpCommandProperty, value);

        public static Command GetDownCommand(BindableObject view) => (Command)view.GetValue(DownCommandProperty);
        public static void SetDownCommand(BindableObject view, Command value) => view.SetValue(DownCommandProperty, value);

        public static Command GetHoverEnterCommand(BindableObject view) => (Command)view.GetValue(HoverEnterCommandProperty);
        public static void SetHoverEnterCommand(BindableObject view, Command value) => view.SetValue(HoverEnterCommandProperty, value);

        public static Command GetHoverExitCommand(BindableObject view) => (Command)view.GetValue(HoverExitCommandProperty);
        public static void SetHoverExitCommand(BindableObject view, Command value) => view.SetValue(HoverExitCommandProperty, value);

        public static Command GetCancelledCommand(BindableObject view) => (Command)view.GetValue(CancelledCommandProperty);
        public static void SetCancelledCommand(BindableObject view, Command value) => view.SetValue(CancelledCommandProperty, value);

        public static Func<bool> GetCheckEnablementFunc(BindableObject view) => (Func<bool>)view.GetValue(CheckEnablementFuncProperty);
        public static void SetCheckEnablementFunc(BindableObject view, Func<bool> value) => view.SetValue(CheckEnablementFuncProperty, value);
    }
}
