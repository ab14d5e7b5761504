/*
 * Builds the measurement-parameter form. The basic settings are operator and machine names, bar
 * diameter, tolerance and Young's modulus; optional advanced switches cover inch units, a borehole
 * with its diameter, and significant-figures display. The private constructor wires the rules
 * between fields and fills BasicSettings, and the static factories then decide which advanced
 * settings are offered and which fields are writable. Bar and borehole diameters validate against
 * each other, and the inches switch rewrites their hints, precision and converter.
 */
using System;
using System.Collections.ObjectModel;
using Quavatia.Resx;
using Quavatia.Util;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;

namespace Quavatia.ViewModels
{
    public class QEParametersViewModel : ViewModelBase
    {
        bool _ShowAdvancedSettings = false;

        public ObservableCollection<ISettingViewModelBase> AdvancedSettings { get; private set; } = new ObservableCollection<ISettingViewModelBase>();

		public TextEntrySetting OperatorName { get; set; } = new TextEntrySetting(AppResources.DefaultOperator, nameof(OperatorName))
        {
			Hint = AppResources.Operator,
			IsEnabled = true
        };

		public TextEntrySetting MachineName { get; set; } = new TextEntrySetting(AppResources.DefaultMachine, nameof(MachineName))
        {
			Hint = AppResources.Machine,
			IsEnabled = true
        };

		/// <summary>
		/// A bar diameter of 0 is allowed but shows a tip that only microstrains are available. Its
		/// error rule is assigned later, in ConfigureSettingsRelations.
		/// </summary>
		public NummericEntrySetting<double> BarDiameter { get; set; } = new NummericEntrySetting<double>(0d, nameof(BarDiameter))
        {
			Hint = $"{AppResources.BarDiameter} ({AppResources.Millimetre})",
            ErrorText = AppResources.BarDiameterErrorText,
			TipGetter = (d) => d==0 ? AppResources.OnlyMicrostrainsAvailable : null,
			MaxNumDecimalDigits = 2,
			MinimumValue = 0,
			IsEnabled = true,
            IsTracked = true
		};

		public NummericEntrySetting<double> Tolerance { get; set; } = new NummericEntrySetting<double>(10d, nameof(Tolerance))
        {
			Hint = AppResources.Tolerance,
            ErrorCondition = (t) => t <= 0,
            MinimumValue = 0,
            ErrorText = AppResources.EnterPositiveNumber,
			MaxNumDecimalDigits = 2,
			IsEnabled = true,
            IsTracked = true
		};

		public NummericEntrySetting<double> YoungsModulus { get; set; } = new NummericEntrySetting<double>(210d, nameof(YoungsModulus))
        {
			Hint = AppResources.YoungsModulus,
            ErrorCondition = (e) => e <= 0,
            MinimumValue = 0,
            ErrorText = AppResources.EnterPositiveNumber,
			MaxNumDecimalDigits = 2,
			IsEnabled = true,
            IsTracked = true
		};

		/// <summary>
		/// The permission is read from App.User.QESettings when the instance is created, so
		/// App.User must exist and hold the "AddBorehole" key, or the dictionary lookup throws.
		/// </summary>
		public SwitchSetting EnableBorehole { get; set; } = new SwitchSetting(false, null, nameof(EnableBorehole))
		{
			IsMainSetting = true,
			Hint = AppResources.EnableBorehole,
			HasPermission = App.User.QESettings["AddBorehole"],
			Children = new ObservableCollection<ISettingViewModelBase>(),
			IsEnabled = true,
            IsTracked = true
		};

		/// <summary>
		/// Starts disabled, and is shown and enabled only while its parent switch is on; it becomes
		/// EnableBorehole's child in ConfigureSettingsRelations. A value of 0 means no borehole and
		/// shows a tip instead of an error.
		/// </summary>
		public NummericEntrySetting<double> BoreholeDiameter { get; set; } = new NummericEntrySetting<double>(0d, nameof(BoreholeDiameter))
		{
            Hint = $"{AppResources.BoreholeDiameter} ({AppResources.Millimetre})",
            IsEnabled = false,
            ErrorText = AppResources.BoreholeDiameterErrorText,
            TipGetter = (d) => d == 0 ? AppResources.BoreholeDiameterTip : null,
            MaxNumDecimalDigits = 2,
            MinimumValue = 0,
            VisibilityCondition = (setting) => setting.IsFatherEnabled,
            EnableCondition=(setting) => setting.IsFatherEnabled,
            IsTracked = true
		};

        public SwitchSetting ShowSignificantFiguresOnly { get; set; } = new SwitchSetting(true, null, nameof(ShowSignificantFiguresOnly))
        {
            IsMainSetting = true,
            Hint = AppResources.ShowSigFigsOnly,
            HasPermission = App.User.QESettings["SignificantFigures"],
            TipGetter = (d) => null,
            Children = new ObservableCollection<ISettingViewModelBase>(),
            IsEnabled = true,
            IsTracked = true
        };

		/// <summary>
		/// Field initializers have already created every setting, so the relations below can refer
		/// to them. BasicSettings gets the five fields in this order, and AdvancedSettings stays
		/// empty until a factory fills it.
		/// </summary>
		private QEParametersViewModel()
		{
			ConfigureSettingsRelations();

			var setList = new ObservableCollection<ISettingViewModelBase>();
			setList.Add(OperatorName);
			setList.Add(MachineName);
			setList.Add(BarDiameter);
			setList.Add(Tolerance);
			setList.Add(YoungsModulus);
			BasicSettings = setList;

			ToggleAdvanceSettingsVisibilityCommand = new Command(()=>ShowAdvancedSettings = !ShowAdvancedSettings);
		}

		/// <summary>
		/// Starts in inches when the current region is not metric.
		/// </summary>
		public SwitchSetting UseInches { get; set; } = new SwitchSetting(!App.Localizer.GetCurrentRegionInfo().IsMetric, "UsesInches", nameof(UseInches))
        {
			IsMainSetting = true,
			Hint = AppResources.UseInches,
			IsEnabled = true,
            IsTracked = true
		};

        private void ConfigureSettingsRelations()
        {
            // Bar diameter fails when an enabled, non-zero borehole is at least as wide as the
            // bar, for example bar 20 with borehole 25 or 20.
            BarDiameter.ErrorCondition = (d) => BoreholeDiameter.IsEnabled && BoreholeDiameter.Value >= d && BoreholeDiameter.Value != 0;
            // This check does not look at whether the borehole is enabled: any non-zero borehole
            // not smaller than the bar fails, so bar 20 with borehole 20 flags both fields.
            BoreholeDiameter.ErrorCondition = (d) => d!=0 && BarDiameter.Value <= d;


            EnableBorehole.Children.Add(BoreholeDiameter);
			// Switching to inches shows the unit in both hints, allows 4 decimals instead of 2 and
			// attaches an inch-to-millimetre converter; switching back removes the converter.
			UseInches.OnValueUpdated = (value) =>
			{
				BarDiameter.Hint = $"{AppResources.BarDiameter} ({(value ? AppResources.Inches : AppResources.Millimetre)})";
				BoreholeDiameter.Hint = $"{AppResources.BoreholeDiameter} ({(value ? AppResources.Inches : AppResources.Millimetre)})";
				if (value)
				{
					BarDiameter.MaxNumDecimalDigits = 4;
					BoreholeDiameter.MaxNumDecimalDigits = 4;
					BarDiameter.Converter = new Converters.InchesToMillimeterConverter();
					BoreholeDiameter.Converter = new Converters.InchesToMillimeterConverter();
				}
				else
				{
					BarDiameter.Converter = null;
					BoreholeDiameter.Converter = null;
					BarDiameter.MaxNumDecimalDigits = 2;
					BoreholeDiameter.MaxNumDecimalDigits = 2;
				}
			};
		}

		/// <summary>
		/// Full variant: all three advanced switches are offered, which also makes
		/// HasAdvancedSettings true.
		/// </summary>
		public static QEParametersViewModel Default()
        {
			var paramsVM = new QEParametersViewModel();
			paramsVM.AdvancedSettings.AddRange(new System.Collections.Generic.List<ISettingViewModelBase>() 
                { paramsVM.UseInches, paramsVM.EnableBorehole, paramsVM.ShowSignificantFiguresOnly });

			
			return paramsVM;
		}

		/// <summary>
		/// Builds on the serial-device base and locks bar diameter and Young's modulus against
		/// editing.
		/// </summary>
		public static QEParametersViewModel DU4D()
		{
			var paramsVM = SerialDevicesBase();
			paramsVM.BarDiameter.IsWritable = false;
			paramsVM.YoungsModulus.IsWritable = false;
			return paramsVM;
		}

		/// <summary>
		/// Serial devices get no advanced settings and are set to millimetres whatever the region.
		/// </summary>
		public static QEParametersViewModel SerialDevicesBase()
        {
			var settingsVM = new QEParametersViewModel();
			settingsVM.UseInches.Value = false;
			return settingsVM;
		}

		public bool ShowAdvancedSettings 
        {
            get => _ShowAdvancedSettings;
            set
            {
                if (value!=_ShowAdvancedSettings)
                {
                    _ShowAdvancedSettings = value;
                    OnPropertyChanged(nameof(ShowAdvancedSettings));
                }
            }
        }

        /// <summary>
        /// Computed on every read; no change notification is raised for it.
        /// </summary>
        public bool HasAdvancedSettings => AdvancedSettings.Count > 0;

        public Command ToggleAdvanceSettingsVisibilityCommand { get; set; }

        public ObservableCollection<ISettingViewModelBase> BasicSettings { get; private set; }
    }
}
