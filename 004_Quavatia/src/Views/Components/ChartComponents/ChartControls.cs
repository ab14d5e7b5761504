/*
 * Builds the whole panel in its constructor from glyph buttons made by CreateIcon, and every
 * binding path resolves against the inherited BindingContext except inside the burst row, whose
 * context is moved to BurstViewModel. The fold button and the burst icon use
 * ToggleVisibilityCommand, ShowExpandedStackCommand and SetExpandedView from FoldableIconControls.
 * Because of this, the burst row is never a direct child: it is registered as the burst icon's
 * expanded view and shown through that command.
 */
using Quavatia.Converters;
using Quavatia.CustomControls;
using Quavatia.Styles;
using Quavatia.Views.Components.Settings;
using Xamarin.Forms;

namespace Quavatia.Views
{
    /// <summary>
    /// Control panel of the chart (BindingContext: DataLoggerBase): a fold button, start/stop, clear, save (the export
    /// dialog where there is more than one exporter), load a CSV file, reset and the burst (its length, explanation and
    /// fire in the icon's expanded view). Reset and burst show only where the view model has them.
    /// Folded (IsOpen false) it shows the fold button only.
    /// </summary>
    public class ChartControls : FoldableIconControls
    {
        public ChartControls()
        {
            var foldButton = CreateIcon("\uE5D2");
            foldButton.Command = ToggleVisibilityCommand;

            // No glyph is set here: the button's text is whatever StartStopText holds.
            var startStopButton = CreateIcon(null);
            startStopButton.SetBinding(CircularButton.TextProperty, "StartStopText");
            startStopButton.SetBinding(CircularButton.CommandProperty, "StartStopCommand");

            var clearButton = CreateIcon("\uE872");
            clearButton.SetBinding(CircularButton.CommandProperty, "ClearCommand");

            var saveButton = CreateIcon("\uE171");
            // IsEqualToConverter compares the boxed Exporters.Count with the boxed int 1, so only
            // a count of exactly 1 gives true (0 or 3 give false); BooleanToObjectMultiConverter
            // then picks one of the two command bindings from that bool.
            saveButton.SetBinding(CircularButton.CommandProperty, new MultiBinding
            {
                Converter = new BooleanToObjectMultiConverter(),
                Bindings = { new Binding("Exporters.Count", converter: new IsEqualToConverter(), converterParameter: 1), new Binding("SaveMeasurementCommand"), new Binding("OpenExportDialog") }
            });

            var loadButton = CreateIcon("\uE2C7");
            loadButton.SetBinding(CircularButton.CommandProperty, "ShowLoadFilePopupCommand");
            loadButton.SetBinding(CircularButton.IsEnabledProperty, "CanLoadFile");

            var resetButton = CreateIcon("\uE5D5");
            resetButton.SetBinding(CircularButton.CommandProperty, "ResetCommand");
            // FallbackValue false hides the button when the path cannot be resolved on the current
            // view model, instead of leaving it visible by default.
            resetButton.SetBinding(IsVisibleProperty, new Binding("ResetCommand", converter: new IsNotNullConverter()) { FallbackValue = false });

            var burstInfoButton = CreateIcon("\uE88E");
            burstInfoButton.SetBinding(CircularButton.CommandProperty, "ShowBurstExplanation");
            var burstLengthPicker = new PickerSetting();
            // A binding on BindingContextProperty reads from the parent's context, here
            // BurstViewModel, so the picker gets BurstViewModel.BurstLengthSetting and the Options
            // path below resolves on that setting.
            burstLengthPicker.SetBinding(BindingContextProperty, "BurstLengthSetting");
            burstLengthPicker.SetBinding(PickerSetting.DataSourceProperty, new Binding("Options", converter: new IntCollectionToStringCollectionConverter()));
            var fireButton = CreateIcon("\uE3E7");
            fireButton.SetBinding(CircularButton.CommandProperty, "FireAcquisitionCommand");
            var burstView = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { burstInfoButton, burstLengthPicker, fireButton } };
            // Moving the row's context to BurstViewModel is what makes ShowBurstExplanation,
            // BurstLengthSetting and FireAcquisitionCommand resolve there rather than on the data
            // logger.
            burstView.SetBinding(BindingContextProperty, "BurstViewModel");

            var burstButton = CreateIcon("\uE425");
            burstButton.Command = ShowExpandedStackCommand;
            // The button itself is the parameter and also the key handed to SetExpandedView below,
            // which ties the expand command to this row.
            burstButton.CommandParameter = burstButton;
            // Hidden without a burst view model, and hidden as the fallback while the path cannot
            // be resolved.
            burstButton.SetBinding(IsVisibleProperty, new Binding("BurstViewModel", converter: new IsNotNullConverter()) { FallbackValue = false });
            SetExpandedView(burstButton, burstView);

            Children.Add(foldButton);
            Children.Add(startStopButton);
            Children.Add(clearButton);
            Children.Add(saveButton);
            Children.Add(loadButton);
            Children.Add(resetButton);
            Children.Add(burstButton);
        }

        /// <summary>
        /// Each call makes a new button with the shared icon style, font and text color; callers
        /// then set its command or bindings.
        /// </summary>
        static CircularButton CreateIcon(string glyph) => new CircularButton
        {
            Style = ButtonStyle.IBBorderlessButtonStyle,
            Text = glyph,
            FontFamily = "GoogleIconsRound",
            TextColor = Colors.Text,
        };
    }
}
