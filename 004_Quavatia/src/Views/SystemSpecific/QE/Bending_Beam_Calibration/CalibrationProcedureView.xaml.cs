/*
 * Calibration-procedure screen built on ElasticViewBase. Resize applies fonts and margins from
 * Styles.Parameters, and Rearrange picks one of two AbsoluteLayout arrangements from
 * App.ViewPort.Shape. The text-change handler fades the main grid in whenever the displayed text
 * changes.
 */
using Quavatia.CustomControls;
using Quavatia.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavatia.Views.SystemSpecific.QE.Bending_Beam_Calibration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalibrationProcedureView : ElasticViewBase
    {

        public CalibrationProcedureView()
        {
            // create our elastic view.
            InitializeComponent();
        }

        public override void Resize()
        {
            // Resize the title.
            Title.FontSize = Styles.Parameters.FontSizeLarge;
            Title.Margin = Styles.Parameters.ThickMargin;

            // Resize the Main Layout.
            MainGrid.Margin = Styles.Parameters.ThickMarginLRB;

            // Resize the Text.
            DisplayedText.FontSize = Styles.Parameters.FontSizeMedium;
        }

        public override void Rearrange()
        {
            switch (App.ViewPort.Shape)
            {
                case Util.Rectangle.Orientation.Portrait:
                    Portrait();
                    break;

                // Landscape reuses the portrait arrangement; only Wide gets the side-by-side one.
                case Util.Rectangle.Orientation.Landscape:
                    Portrait();
                    break;

                case Util.Rectangle.Orientation.Wide:
                    Wide();
                    break;
            }
        }

        private void Wide()
        {
            // Rearrange our objects
            AbsoluteLayout.SetLayoutBounds(BendingBeamAnim, new Rectangle(0, 0, 1d, 0.45));
            // The reference and testing sensors share the row at y 0.625, each 0.475 wide, at
            // opposite horizontal positions 0.025 and 0.975.
            AbsoluteLayout.SetLayoutBounds(ReferenceSensor, new Rectangle(0.025, 0.625, 0.475, 0.25));
            AbsoluteLayout.SetLayoutBounds(TestingSensor, new Rectangle(0.975, 0.625, 0.475, 0.25));
            AbsoluteLayout.SetLayoutBounds(DisplayedText, new Rectangle(0, 1, 1d, 0.25));
            AbsoluteLayout.SetLayoutBounds(Controls, new Rectangle(0.5, 1, 1d, 0.15));
            // Controls and CancelButton get the same 1-by-0.15 size at the bottom edge (y 1),
            // differing only in x.
            AbsoluteLayout.SetLayoutBounds(CancelButton, new Rectangle(0, 1, 1d, 0.15));
        }


        private void Portrait()
        {
            // Rearrange our objects
            AbsoluteLayout.SetLayoutBounds(BendingBeamAnim, new Rectangle(0.5, 0.0, 1d, 0.3));
            // Here the two sensors are stacked at full width, 0.2 high each, at y 0.3625 and
            // 0.6375 between the animation and the bottom text.
            AbsoluteLayout.SetLayoutBounds(ReferenceSensor, new Rectangle(0.5, 0.3625, 1d, 0.2));
            AbsoluteLayout.SetLayoutBounds(TestingSensor, new Rectangle(0.5, 0.6375, 1d, 0.2));
            AbsoluteLayout.SetLayoutBounds(DisplayedText, new Rectangle(0.5, 1, 1d, 0.25));
            AbsoluteLayout.SetLayoutBounds(Controls, new Rectangle(0.5, 1, 1d, 0.15));
            AbsoluteLayout.SetLayoutBounds(CancelButton, new Rectangle(0, 1, 1d, 0.15));
        }

        /// <summary>
        /// Any property other than Text is ignored.
        /// </summary>
        private async void DisplayedText_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Text")
            {
                // Opacity is reset to 0 before the 300 ms FadeTo, so each new text replays the
                // fade from invisible.
                MainGrid.Opacity = 0.0;
                await MainGrid.FadeTo(1, 300);
            }
        }
    }
}
