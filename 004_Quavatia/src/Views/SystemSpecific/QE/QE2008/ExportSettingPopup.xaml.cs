/*
 * Holds the settings for an export dialog: a default file name, a bindable list of exporters, and
 * a flag that is true only when some exporter is selected. Changes to the list or to a checkbox
 * raise a change notification for that flag so bindings read it again. A touch release on the save
 * button hides the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quavatia.Behaviors;
using Quavatia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavatia.Views.SystemSpecific.QE.QE2008 {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExportSettingPopup : IElasticView {
        double _ExportExtensionsFontSize;

        public ExportSettingPopup() {
            InitializeComponent();
        }

        public override void Resize() {
            base.Resize();
            FireSaveButton.FontSize = Styles.Parameters.FontSizeMedium;
            SaveSummary.FontSize   = Styles.Parameters.FontSizeSmall;
            // Setting the property rather than the field raises a change notification, so bound
            // labels pick up the new size.
            ExportExtensionsFontSize = Styles.Parameters.FontSizeSmall;
        }

        public string DefaultFileName { set => TextEntrySet.SettingValue = value; }

        public double ExportExtensionsFontSize {
            get => _ExportExtensionsFontSize;
            set {
                // Equal values are skipped, so calling Resize again with the same size raises no
                // notification.
                if (value == _ExportExtensionsFontSize)
                    return;
                _ExportExtensionsFontSize = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A null list and an empty list both give false.
        /// </summary>
        public bool IsAnyExtensionChecked => Exporters?.Any(exp => exp.IsSelected) == true;

        /// <summary>
        /// The default value is an empty list, so the flag starts out false.
        /// </summary>
        public static readonly BindableProperty ExportersProperty = BindableProperty.Create(
            "Exporters", typeof(IEnumerable<Util.FileExporter.IFileExporter>), typeof(ExportSettingPopup), new List<Util.FileExporter.IFileExporter>(),
            propertyChanged: (sender, oldVal, newVal) => (sender as ExportSettingPopup)?.OnPropertyChanged("IsAnyExtensionChecked")
        );
        public IEnumerable<Util.FileExporter.IFileExporter> Exporters {
            get {
                return (IEnumerable<Util.FileExporter.IFileExporter>) GetValue(ExportersProperty);
            }
            set {
                SetValue(ExportersProperty, value);
            }
        }

        /// <summary>
        /// Changing one item's selection does not change the bindable property, so each checkbox
        /// change notifies the flag itself.
        /// </summary>
        void OnExtensionCheckedChanged(object sender, CheckedChangedEventArgs e) => OnPropertyChanged(nameof(IsAnyExtensionChecked));

        void FireSaveButton_OnTouchAction(object sender, ButtonBehavior.TouchEventArgs e) {
            // Only the release of a touch counts. Hiding the dialog needs BindingContext to be a
            // DialogPopupViewModel.
            if (e.Action != TouchAction.Up)
                return;
            (BindingContext as DialogPopupViewModel).IsVisible = false;
        }
    }
}
