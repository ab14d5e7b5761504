/*
 * Defines a popup-capable, elastic content view whose layout is built from XAML. A private
 * template factory builds QE2008Sensor controls that bind their label to "Label" and their opacity
 * to "IsReady" through a converter. That converter is looked up by key, first in the view's
 * resources and then in the application's.
 */
using Quavatia.CustomControls;
using Quavatia.Helper;
using Quavatia.Util;
using Quavatia.ViewModels.SystemSpecific.QE.QE2008;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavatia.Views.SystemSpecific.QE.QE2008
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BendingView : Quavatia.CustomControls.PopupCapableContentView, IElasticView
    {
        public BendingView()
        {
            InitializeComponent();
        }

        private DataTemplate CreateSensorTemplate()
        {
            // The factory lambda runs once per created item, so each item gets its own sensor
            // instance.
            return new DataTemplate(() =>
            {
                var sensor = new QE2008Sensor();
                sensor.StyleId = "Sensor";
                sensor.SetBinding(QE2008Sensor.SensorLabelProperty, "Label");
                sensor.SetValue(QE2008Sensor.TextColorProperty, Quavatia.Styles.Colors.Info);
                // FindConverter runs each time a sensor is built, not when the template is
                // created.
                sensor.SetBinding(VisualElement.OpacityProperty,
                    new Binding("IsReady",
                        converter: FindConverter("BoolToDoubleConverter"),
                        converterParameter: "1,0.6"));
                return sensor;
            });
        }

        /// <summary>
        /// The first dictionary holding the key wins. If that value is not an IValueConverter, the
        /// result is null and the application resources are not consulted.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as IValueConverter;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            return null;
        }
    }
}
