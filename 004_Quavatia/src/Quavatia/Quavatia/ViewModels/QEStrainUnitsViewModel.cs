/*
 * Unit picker for strain results. Microstrains is always the first and default choice, and each
 * factory adds its own set of force units. The selection lives in the inherited picker. This class
 * adds force and strain visibility flags, raises their notifications whenever the selection
 * changes, and can fall back to microstrains when a watched numeric value becomes zero.
 */
using Quavatia.CustomControls;
using Quavatia.Models;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using Quavatia.Converters;
using Quavatia.Resx;
using Quavatia.Util;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavatia.ViewModels
{
    public class QEStrainUnitsViewModel : UnitsViewModelBase
    {
        public static QEStrainUnitsViewModel Default()
        {
            // Conversion-handling model: four force units follow microstrains.
            var unitsModel = QEUnitsModel.GetConversionHandlingModel();
            var unitsVM = new QEStrainUnitsViewModel(unitsModel);
            unitsVM.Choices.Add(unitsModel.Kilonewtons);
            unitsVM.Choices.Add(unitsModel.Tons);
            unitsVM.Choices.Add(unitsModel.TonsUS);
            unitsVM.Choices.Add(unitsModel.TonsUK);

            return unitsVM;
        }

		public static QEStrainUnitsViewModel DU4X()
		{
			// Non-conversion model: only kilonewtons and tons follow microstrains.
			var unitsModel = QEUnitsModel.GetNonConversionHandlingModel();
			var unitsVM = new QEStrainUnitsViewModel(unitsModel);
			unitsVM.Choices.Add(unitsModel.Kilonewtons);
			unitsVM.Choices.Add(unitsModel.Tons);
			return unitsVM;
		}

		public QEUnitsModel Units { get; }

        public QEStrainUnitsViewModel(QEUnitsModel unitsModel)
        {
            Units = unitsModel;

            Choices.Add(Units.Microstrains);
            UnitsPicker.DefaultValue = Units.Microstrains;
			UnitsPicker.ErrorText = AppResources.ForceUnitsWarning;

			SelectDefault();

            // Each change of SelectedUnits is sent to analytics with the short label translated
            // from the current culture to en-us, so reports do not depend on the user's language.
            App.AnalyticsManager.AddPropertyTracker(App.AnalyticsManager.DeviceTrackedProperties, this, nameof(SelectedUnits), () => App.AnalyticsManager.UserSelection("Unit", Translate.FromCurrentTo(SelectedUnits.ShortLabel, new CultureInfo("en-us"))));
        }

        public void SelectDefault()
        {
            SelectedUnits = Units.Microstrains;
            UnitsPicker.DefaultValue = Units.Microstrains;
        }

        /// <summary>
        /// With no selection, or one that is not a StrainUnitsConversion, force is hidden and
        /// strain is shown; the two flags are always opposite.
        /// </summary>
        public bool ForceIsVisible => (SelectedUnits as StrainUnitsConversion)?.IsForce ?? false;
        public bool StrainIsVisible => !((SelectedUnits as StrainUnitsConversion)?.IsForce ?? false);

        public void CheckForZero(object sender, PropertyChangedEventArgs e)
        {
            // Meant as a PropertyChanged handler: only a Value change of a
            // StorageModelSync<double> to exactly 0 resets the choice.
            if (sender is StorageModelSync<double> n && e.PropertyName == nameof(n.Value) && n.Value == 0)
            {
                SelectDefault();
            }
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Both visibility flags derive from SelectedUnits, so bindings must be told about them
            // whenever it changes.
            if (propertyName.Equals(nameof(SelectedUnits)))
            {
                OnPropertyChanged(nameof(ForceIsVisible));
                OnPropertyChanged(nameof(StrainIsVisible));
            }
        }
	}
}
