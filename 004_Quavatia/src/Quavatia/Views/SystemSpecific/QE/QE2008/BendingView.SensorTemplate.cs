/*
 * Builds the item template for sensors on the bending view: each item becomes a three-row grid
 * holding one QE2008Sensor. Bindings without an explicit source read the item's own context
 * (Label, Angle, IsSelected, IsAligned). Bindings with source this read the view model through the
 * view's BindingContext, and size values come from TieBar.Radius. Converters are looked up by key
 * through GetResource. The factory runs once per item, so each grid gets its own sensor, name
 * scope and bindings.
 */
using System;
using Quavatia.CustomControls;
using Quavatia.Styles;
using Quavatia.ViewModels;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Quavatia.Views.SystemSpecific.QE.QE2008
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BendingView : PopupCapableContentView, IElasticView
	{
		private DataTemplate CreateSensorTemplate()
		{
			return new DataTemplate(() =>
			{
				// The grid itself ignores input, but with CascadeInputTransparent false the sensor
				// inside can still receive touches.
				var grid = new Grid
				{
					InputTransparent = true,
					CascadeInputTransparent = false,
					RowSpacing = 0
				};

				var sensor = new QE2008Sensor();
				// A separate name scope for each generated grid lets every item register the name
				// "Sensor" without clashing with the others.
				var nameScope = new NameScope();
				NameScope.SetNameScope(grid, nameScope);
				((INameScope)nameScope).RegisterName("Sensor", sensor);
				if (sensor.StyleId == null)
					sensor.StyleId = "Sensor";

				// The star rows above and below split the leftover height equally, so the middle
				// row, sized from Radius with parameter 2, sits in the centre of the grid.
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
				var sensorRow = new RowDefinition();
				sensorRow.SetBinding(RowDefinition.HeightProperty, new Binding("Radius",
					converter: (IValueConverter)GetResource("MultiplyByConverter"),
					converterParameter: "2",
					source: TieBar));
				grid.RowDefinitions.Add(sensorRow);
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

				// Rotation comes from BooleanToObjectMultiConverter over three inputs in this
				// order: the negated IsMotionClientOn flag, then DefaultAngle and Angle, each
				// passed through ToClockwiseAngleConverter with parameter 90.
				var rotation = new MultiBinding
				{
					Converter = (IMultiValueConverter)GetResource("BooleanToObjectMultiConverter")
				};
				rotation.Bindings.Add(new Binding("BindingContext.IsMotionClientOn",
					converter: (IValueConverter)GetResource("NotConverter"),
					source: this));
				rotation.Bindings.Add(new Binding("DefaultAngle",
					converter: (IValueConverter)GetResource("ToClockwiseAngleConverter"),
					converterParameter: "90"));
				rotation.Bindings.Add(new Binding("Angle",
					converter: (IValueConverter)GetResource("ToClockwiseAngleConverter"),
					converterParameter: "90"));
				grid.SetBinding(VisualElement.RotationProperty, rotation);

				// Row 0 with VerticalOptions End puts the sensor at the bottom of the top star
				// row, just above the middle row.
				Grid.SetRow(sensor, 0);
				sensor.SetBinding(QE2008Sensor.SizeRequestProperty, new Binding("Radius",
					converter: (IValueConverter)GetResource("MultiplyByConverter"),
					converterParameter: "0.7",
					source: TieBar));
				sensor.SetBinding(QE2008Sensor.SensorLabelProperty, new Binding("Label"));
				sensor.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
				sensor.SetValue(View.VerticalOptionsProperty, LayoutOptions.End);
				sensor.SetValue(QE2008Sensor.TextColorProperty, Colors.Info);
				// Touch is switched off while the view model reports that the sensor picker is
				// visible.
				sensor.SetBinding(SKCanvasView.EnableTouchEventsProperty, new Binding("BindingContext.IsSensorPickerVisible",
					converter: (IValueConverter)GetResource("NotConverter"),
					source: this));
				sensor.SetBinding(QE2008Sensor.OnTouchCommandProperty, new Binding("BindingContext.OpenSensorOptionsCommand", source: this));
				// The command parameter is the sensor control itself, through a Self relative
				// source.
				sensor.SetBinding(QE2008Sensor.OnTouchCommandParameterProperty, new Binding(".", source: RelativeBindingSource.Self));
				sensor.SetBinding(QE2008Sensor.HasShadowProperty, new Binding("IsSelected"));
				sensor.SetBinding(QE2008Sensor.ShadowColorProperty, new Binding("IsSelected",
					converter: (IValueConverter)GetResource("BooleanToColorConverter"),
					converterParameter: "#4da9ff,#000000"));

				// This follows the rotation pattern: the negated IsMotionClientOn flag is combined
				// with Transparent and with an IsAligned-based colour pair.
				var highlight = new MultiBinding
				{
					Converter = (IMultiValueConverter)GetResource("BooleanToObjectMultiConverter")
				};
				highlight.Bindings.Add(new Binding("BindingContext.IsMotionClientOn",
					converter: (IValueConverter)GetResource("NotConverter"),
					source: this));
				highlight.Bindings.Add(new Binding(".", source: Color.Transparent));
				highlight.Bindings.Add(new Binding("IsAligned",
					converter: (IValueConverter)GetResource("BooleanToColorConverter"),
					converterParameter: "#5ced68,#FF4545"));
				sensor.SetBinding(QE2008Sensor.HighlightColorProperty, highlight);

				grid.Children.Add(sensor);
				return grid;
			});
		}

		/// <summary>
		/// Looks in the view's own Resources first and then in the application-wide dictionary, so
		/// a local entry with the same key takes precedence.
		/// </summary>
		private object GetResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			return Application.Current.Resources[key];
		}
	}
}
