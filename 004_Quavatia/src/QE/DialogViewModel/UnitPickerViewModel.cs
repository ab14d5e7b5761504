/*
 * Backs a dialog for choosing a unit conversion alongside two numeric entries, a tie bar diameter
 * and a Young's modulus. Each property raises a change notification only when a different instance
 * is assigned. Assigning the diameter setting wires a callback so that each diameter change
 * re-runs the unit picker's error condition on its current value and stores the result in
 * ValueRejected.
 */
using Quavatia.Resx;
using Quavatia.ViewModels.SystemSpecific.QE;

namespace Quavatia.ViewModels.SystemSpecific.QE
{
    class UnitPickerViewModel : DialogPopupViewModel
    {
        private PickerSetting<UnitsConversion> _UnitPicker;
        private NummericEntrySetting<double> _TieBarDiameterSetting;
        private NummericEntrySetting<double> _YoungModulusSetting;

        public UnitPickerViewModel()
        {
            // Touching the curtain behind the dialog cancels it.
            CancelOnCurtainTouch = true;
            TitleText = AppResources.SelectUnit;
        }

        public PickerSetting<UnitsConversion> UnitPicker
        {
            get => _UnitPicker;
            set
            {
                if (value == _UnitPicker)
                    return;
                _UnitPicker = value;
                OnPropertyChanged(nameof(UnitPicker));
            }
        }
        public NummericEntrySetting<double> TieBarDiameterSetting
        {
            get => _TieBarDiameterSetting;
            set
            {
                if (value == _TieBarDiameterSetting)
                    return;
                _TieBarDiameterSetting = value;
                // The callback reads UnitPicker when it fires, so a picker assigned after this
                // setting is still checked.
                if (TieBarDiameterSetting !=null)
                    TieBarDiameterSetting.OnValueUpdated = (double newVal) =>
                    {
                        // Diameter edits made before a picker is assigned leave rejection state
                        // untouched.
                        if (UnitPicker!= null) 
                            UnitPicker.ValueRejected = UnitPicker.ErrorCondition.Invoke(UnitPicker.SettingValue);
                    };
                OnPropertyChanged(nameof(TieBarDiameterSetting));
            }
        }

        public NummericEntrySetting<double> YoungModulusSetting
        {
            get => _YoungModulusSetting;
            set
            {
                if (value == _YoungModulusSetting)
                    return;
                _YoungModulusSetting = value;
                OnPropertyChanged(nameof(YoungModulusSetting));
            }
        }
    }
}
