using Quavatia.CustomControls;
using Quavatia.Styles;
using Xamarin.Forms;

namespace Quavatia.Views
{
    /// <summary>
    /// Control panel of the chart (BindingContext: DataLoggerBase): a fold button, start/stop, clear and save.
    /// Folded (IsOpen false) it shows the fold button only.
    /// </summary>
    public class ChartControls : FoldableIconControls
    {
        public ChartControls()
        {
            var foldButton = CreateIcon("\uE5D2");
            foldButton.Command = ToggleVisibilityCommand;

            var startStopButton = CreateIcon(null);
            startStopButton.SetBinding(CircularButton.TextProperty, "StartStopText");
            startStopButton.SetBinding(CircularButton.CommandProperty, "StartStopCommand");

            var clearButton = CreateIcon("\uE872");
            clearButton.SetBinding(CircularButton.CommandProperty, "ClearCommand");

            var saveButton = CreateIcon("\uE171");
            saveButton.SetBinding(CircularButton.CommandProperty, "SaveMeasurementCommand");

            Children.Add(foldButton);
            Children.Add(startStopButton);
            Children.Add(clearButton);
            Children.Add(saveButton);
        }

        static CircularButton CreateIcon(string glyph) => new CircularButton
        {
            Style = ButtonStyle.IBBorderlessButtonStyle,
            Text = glyph,
            FontFamily = "GoogleIconsRound",
            TextColor = Colors.Text,
        };
    }
}
