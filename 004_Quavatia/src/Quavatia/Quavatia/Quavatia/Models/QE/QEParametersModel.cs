/*
 * Keeps the QE recording parameters as shared static setting objects: operator and machine names,
 * bar diameter, tolerance, Young's modulus, and an optional borehole diameter nested under a
 * borehole switch. The static constructor ties the two diameters' validation to each other. It
 * also follows the app's inches setting, swapping hints, decimal places and a converter whenever
 * that setting changes. ConfigureDefault and ConfigureDU4D switch the borehole off and set whether
 * bar diameter and Young's modulus are writable.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Quavatia.Converters;
using Quavatia.Resx;
using Quavatia.ViewModels;

namespace Quavatia.Models
{
    public static class QEParametersModel
    {
        public static TextEntrySetting OperatorName { get; set; } = new TextEntrySetting(Resx.AppResources.DefaultOperator, nameof(QERecording.OperatorName), nameof(OperatorName))
        {
            Hint = Resx.AppResources.Operator,
            IsEnabled = true
        };
        public static TextEntrySetting MachineName { get; set; } = new TextEntrySetting(Resx.AppResources.DefaultMachine, nameof(QERecording.MachineName), nameof(MachineName))
        {
            Hint = Resx.AppResources.Machine,
            IsEnabled = true
        };
        /// <summary>
        /// Zero is allowed and shows a tip instead of an error; the ErrorCondition is assigned in
        /// the static constructor.
        /// </summary>
        public static NummericEntrySetting<double> BarDiameter { get; set; } = new NummericEntrySetting<double>(0, nameof(QERecording.BarDiameter), nameof(BarDiameter))
        {
            Hint = AppResources.BarDiameter + " (" + AppResources.Millimetre + ")",
            ErrorText = AppResources.BarDiameterErrorText,
            TipGetter = (double d) =>
                {
                    if (d == 0)
                        return AppResources.OnlyMicrostrainsAvailable;
                    return null;
                },
            MaxNumDecimalDigits = 2,
            MinimumValue = 0, 
            IsEnabled = true,
            IsTracked = true
        };
        /// <summary>
        /// Defaults to 10, and any value at or below zero is an error; Young's modulus below
        /// follows the same rule with a default of 210.
        /// </summary>
        public static NummericEntrySetting<double> Tolerance { get; set; } = new NummericEntrySetting<double>(10, nameof(QERecording.Tolerance), nameof(Tolerance))
        {
            Hint = AppResources.Tolerance,
            ErrorCondition = (t) => t <= 0,
            MinimumValue = 0, 
            ErrorText = AppResources.EnterPositiveNumber,
            MaxNumDecimalDigits = 2,
            IsEnabled = true,
            IsTracked = true
        };
        public static NummericEntrySetting<double> YoungsModulus { get; set; } = new NummericEntrySetting<double>(210, nameof(QERecording.YoungsModulus), nameof(YoungsModulus))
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
        /// All static initializers run before this body, so EnableBorehole and BoreholeDiameter,
        /// declared further down, already exist here. The bar errors when an enabled, nonzero
        /// borehole is at least as wide; the borehole errors when it is nonzero and the bar is no
        /// wider. Example: bar 20 with borehole 25 flags both, bar 30 with borehole 25 flags
        /// neither, and borehole 0 flags neither.
        /// </summary>
        static QEParametersModel()
        {
            BarDiameter.ErrorCondition = (d) => BoreholeDiameter.IsEnabled && BoreholeDiameter.Value >= d && BoreholeDiameter.Value != 0;
            BoreholeDiameter.ErrorCondition = (d) => d != 0 && BarDiameter.Value <= d;

            EnableBorehole.Children.Add(BoreholeDiameter);

            App.AppSettings.UseInches.PropertyChanged += OnInchesPropertyChanged;
            // Called once directly so the current unit applies immediately; the handler ignores
            // its arguments.
            OnInchesPropertyChanged(null, null);
        }

        /// <summary>
        /// In inches mode both diameters get four decimals and an InchesToMillimeterConverter,
        /// otherwise two decimals and no converter; the hints are rebuilt with the matching unit
        /// each time.
        /// </summary>
        private static void OnInchesPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var inches = App.AppSettings.UseInches.SettingValue;
            BarDiameter.Hint = AppResources.BarDiameter + " (" + (inches ? AppResources.Inches : AppResources.Millimetre) + ")";
            BoreholeDiameter.Hint = AppResources.BoreholeDiameter + " (" + (inches ? AppResources.Inches : AppResources.Millimetre) + ")";
            
            if (inches)
            {
                BarDiameter.MaxNumDecimalDigits = 4;
                BoreholeDiameter.MaxNumDecimalDigits = 4;
                BarDiameter.Converter = new InchesToMillimeterConverter();
                BoreholeDiameter.Converter = new InchesToMillimeterConverter();
            }
            else
            {
                BarDiameter.Converter = null;
                BoreholeDiameter.Converter = null;

                BarDiameter.MaxNumDecimalDigits = 2;
                BoreholeDiameter.MaxNumDecimalDigits = 2;
            }
        }

        /// <summary>
        /// The permission is read from the user's QE settings once, when the type is initialized.
        /// </summary>
        public static SwitchSetting EnableBorehole { get; set; } = new SwitchSetting(false, null, nameof(EnableBorehole))
        {
            IsMainSetting = true,
            Hint = AppResources.EnableBorehole,
            HasPermission = App.User.QESettings["AddBorehole"],
            Children = new ObservableCollection<ISettingViewModelBase>(),
            IsEnabled = true,
            IsTracked = true
        };

        /// <summary>
        /// Starts disabled; its visibility and enabling both follow IsFatherEnabled, and it is
        /// added as a child of EnableBorehole in the static constructor. A zero value shows a tip.
        /// </summary>
        public static NummericEntrySetting<double> BoreholeDiameter { get; set; } = new NummericEntrySetting<double>(0, nameof(QERecording.BoreholeDiameter), nameof(BoreholeDiameter))
        {
            Hint = AppResources.BoreholeDiameter + " (" + AppResources.Millimetre + ")",
            IsEnabled = false,
            ErrorText = AppResources.BoreholeDiameterErrorText,
            TipGetter = (double d) =>
                {
                    if (d == 0)
                        return AppResources.BoreholeDiameterTip;
                    return null;
                },
            MaxNumDecimalDigits = 2,
            MinimumValue = 0,
            VisibilityCondition = (setting) => setting.IsFatherEnabled,
            EnableCondition = (setting) => setting.IsFatherEnabled,
            IsTracked = true
        };

        /// <summary>
        /// Both presets turn the borehole switch off; this one sets bar diameter and Young's
        /// modulus writable, while ConfigureDU4D sets them not writable.
        /// </summary>
        public static void ConfigureDefault()
        {
            BarDiameter.IsWritable = true;
            YoungsModulus.IsWritable = true;
            EnableBorehole.SettingValue = false;
        }

        public static void ConfigureDU4D()
        {
            BarDiameter.IsWritable = false;
            YoungsModulus.IsWritable = false;
            EnableBorehole.SettingValue = false;
        }
    }
}
