/*
 * Base for unit pickers. It owns a picker setting whose options collection also serves as Choices,
 * and turns each picker update into a SelectedUnits notification and a "UnitsChanged" message
 * carrying the new unit.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using System;
using Xamarin.CommunityToolkit.Extensions;
using Quavatia.Resx;

namespace Quavatia.ViewModels
{
    public class UnitsViewModelBase : ViewModelBase
    {
        public event EventHandler InvalidSelection;

        public UnitsViewModelBase()
		{
			UnitsPicker = new PickerSetting<UnitsConversion>(null)
            {
				Hint = AppResources.Unit,
				Options = new ObservableCollection<UnitsConversion>(),
				IsEnabled = true,
				VisibilityCondition = (setting) => true,
				EnableCondition = (setting) => true,
				ErrorCondition = (unit) =>
				{
                        // No selection is not an error. A unit whose transformation is not well
                        // defined is rejected: the picker is reset to its default and an error is
                        // reported.
                        if(unit==null) return false;
					if (!unit.Transformation.IsWellDefined)
					{
						UnitsPicker.Value = UnitsPicker.DefaultValue;
						return true;
					}
					else return false;
				},
				OnValueUpdated = (val) =>
				{
					OnPropertyChanged(nameof(SelectedUnits));
					Xamarin.Forms.MessagingCenter.Send<UnitsViewModelBase, UnitsConversion>(this, "UnitsChanged", val);
				}
			};
        }

        protected void OnInvalidSelection()
        {
            InvalidSelection?.Invoke(this, EventArgs.Empty);
        }

        public ObservableCollection<UnitsConversion> Choices => UnitsPicker.Options;

        /// <summary>
        /// Reads and writes go straight to the picker's SettingValue, so this class keeps no copy
        /// of the selection.
        /// </summary>
        public UnitsConversion SelectedUnits { get => UnitsPicker.SettingValue; set => UnitsPicker.SettingValue= value; }

        public PickerSetting<UnitsConversion> UnitsPicker { get; }
	}
}
