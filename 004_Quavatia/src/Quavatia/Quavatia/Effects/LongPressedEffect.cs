/*
 * Attaches a command and its parameter to a view and names the platform effect that raises them on
 * a long press. Nothing here invokes the command.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Quavatia.Effects
{
    /// <summary>
    /// Routes a platform long press (the platform effect "Quavatia.LongPressedEffect")
    /// to the attached Command with the attached CommandParameter.
    /// </summary>
    public class LongPressedEffect : RoutingEffect
    {
        /// <summary>
        /// This string must match the platform effect's group and name, or no platform effect is
        /// attached.
        /// </summary>
        public LongPressedEffect() : base("Quavatia.LongPressedEffect")
        {
        }

        /// <summary>
        /// The platform effect reads these attached values from the element. Setting them does not
        /// add the effect, so the view also needs a LongPressedEffect in its Effects.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(LongPressedEffect), null);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.CreateAttached("CommandParameter", typeof(object), typeof(LongPressedEffect), null);

        public static ICommand GetCommand(BindableObject view) => (ICommand)view.GetValue(CommandProperty);
        public static void SetCommand(BindableObject view, ICommand value) => view.SetValue(CommandProperty, value);

        public static object GetCommandParameter(BindableObject view) => view.GetValue(CommandParameterProperty);
        public static void SetCommandParameter(BindableObject view, object value) => view.SetValue(CommandParameterProperty, value);
    }
}
