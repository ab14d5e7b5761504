/*
 * Backs the QE chart screen and offers two actions: resetting the wrapped set model and exporting
 * the chart through a popup listing the registered exporters. When PDF export is allowed, a PDF
 * exporter is registered. Its callback builds a map from template tags to report values: a chart
 * screenshot, parameter values and labels translated into the language picked in the exporter. The
 * reset command's enabled state follows IsEnabled, because every IsEnabled change notification
 * re-queries it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Quavatia.Models;
using Quavatia.Resx;
using Quavatia.Util;
using Quavatia.Util.FileExporter;
using Quavatia.Views.SystemSpecific.QE.QE2008;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Quavatia.ViewModels.SystemSpecific.QE
{
    internal class QEChartViewModel : ChartViewModel
    {
        /// <summary>
        /// Set model that the reset command acts on; it is assigned once, in the constructor.
        /// </summary>
        protected QESetModelBase QESetModel;

        public QEChartViewModel(QESetModelBase qeSetModel, bool canExportPDF)
        {
            QESetModel = qeSetModel;
            // The can-execute delegate reads IsEnabled when the command is queried, but the UI
            // re-queries it only when ChangeCanExecute is called, which OnPropertyChanged does.
            ResetCommand = new Command(async () => await QESetModel.Reset(), () => IsEnabled);
            
            OpenExportDialog = new Command(() =>
            {
                // The default name appends the current time formatted in the app culture, with
                // slashes replaced by underscores so the date part cannot be read as folders.
                var exportDialog = new ExportSettingPopup()
                {
                    DefaultFileName = AppResources.DataFileName + DateTime.Now.ToString(AppResources.Culture).Replace("/","_"),
                    Exporters = Exporters
                };
                // The popup's custom area binds to this view model, so its controls can reach the
                // properties and commands here.
                exportDialog.CustomContent.BindingContext = this;
                App.AppModel.SetPagePopupContentAction(exportDialog, null, false);
            });

            // The PDF exporter fills the named Word template through GetPDFReplacementDictionary
            // and uses a single font file for regular, bold and italic text.
            if (canExportPDF)
                Exporters.Add(new PDFFileExporter(async pdfExporter => await GetPDFReplacementDictionary(pdfExporter), "ChartMeasurementReport.docx", new FontRequest()
                {
                    FontName = "Go Noto CJKCore",
                    BoldResourceName = "GoNotoCJKCore.ttf",
                    ItalicResourceName = "GoNotoCJKCore.ttf",
                    RegularResourceName = "GoNotoCJKCore.ttf"
                }));
        }

        public Command ResetCommand { get; }

        public Command OpenExportDialog { get; private set; }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // propertyName must not be null here, because Equals is called on it. CallerMemberName
            // fills it in unless a caller passes null explicitly.
            if (propertyName.Equals("IsEnabled"))
                ResetCommand.ChangeCanExecute();
        }

        private async Task<Dictionary<string, object>> GetPDFReplacementDictionary(PDFFileExporter exporter)
        {
            // The screenshot is taken through a main-thread dispatch, so this export callback can
            // itself run on another thread.
            var screenshot= await Device.InvokeOnMainThreadAsync(async () => await GetChartScreenshotFunc());

            // The second item of the language picker's value is used as a culture name. All
            // titles, labels and date formats below are produced for that culture.
            var outputCulture = new CultureInfo(exporter.LanguagePicker.SettingValue.Item2);
            // Titles are translated, while parameter values are inserted as their string values.
            // The borehole diameter is replaced by the placeholder when the borehole setting is
            // off. Series 0 to 12 map in order to fixed tags, and a missing or hidden series gives
            // the placeholder. For example, with four visible series, S11 to S22 get labels, and
            // S31 through AvgTotal get the placeholder.
            return new Dictionary<string, object>
            {
                {"I<Screenshot>", screenshot},
                {"T<ChartReportTitle>", AppResources.ChartReportTitle.FromCurrentTo(outputCulture)},
                {"T<ReportDisclosure>", AppResources.ReportQuavatiaDisclosure.FromCurrentTo(outputCulture)},
                {"T<OpTitle>", AppResources.Operator.FromCurrentTo(outputCulture)},
                {"T<Operator>", QEParametersModel.OperatorName.GetStringValue()},
                {"T<MachineTitle>", AppResources.Machine.FromCurrentTo(outputCulture)},
                {"T<Machine>", QEParametersModel.MachineName.GetStringValue()},
                {"T<BDTitle>", AppResources.BarDiameter.FromCurrentTo(outputCulture)},
                {"T<BarDiameter>", QEParametersModel.BarDiameter.GetStringValue()},
                {"T<BoreDTitle>", AppResources.BoreholeDiameter.FromCurrentTo(outputCulture)},
                {"T<BoreholeDiameter>", QEParametersModel.EnableBorehole.SettingValue ? QEParametersModel.BoreholeDiameter.GetStringValue() : AppResources.Placeholder},
                {"T<LengthUnit>", (App.AppSettings.UseInches.SettingValue?AppResources.Inches:AppResources.Millimetre).FromCurrentTo(outputCulture)},
                {"T<YMTitle>", AppResources.YoungsModulus.FromCurrentTo(outputCulture)},
                {"T<YoungsModulus>", QEParametersModel.YoungsModulus.GetStringValue()},
                {"T<SVersionTitle>", AppResources.ReportQuavatiaVersionTitle.FromCurrentTo(outputCulture)},
                {"T<AppVersion>", VersionTracking.CurrentVersion},
                {"T<DateTitle>", AppResources.Date.FromCurrentTo(outputCulture)},
                {"T<Date>", DateTime.Now.ToString(outputCulture)},
                {"T<FormatTitle>", AppResources.Format.FromCurrentTo(outputCulture)},
                {"T<CommentsTitle>",AppResources.CommentsTitle.FromCurrentTo(outputCulture)},
                {"T<DateFormat>", $"{outputCulture.DateTimeFormat.ShortDatePattern} {outputCulture.DateTimeFormat.LongTimePattern}"},
                {"T<MeasurementComment>", exporter.MeasurementComment ?? string.Empty},
                {"T<SelectedUnitTitle>", AppResources.Unit.FromCurrentTo(outputCulture)},
                {"T<SelectedUnit>", SelectedUnits.ShortLabel.FromCurrentTo(outputCulture)},
                {"T<S11>",((Series.Count>0 && Series[0].IsVisible)?Series[0].Label:AppResources.Placeholder).FromCurrentTo(outputCulture) },
                {"T<S12>",((Series.Count>1 && Series[1].IsVisible)?Series[1].Label:AppResources.Placeholder).FromCurrentTo(outputCulture) },
                {"T<S21>",((Series.Count>2 && Series[2].IsVisible)?Series[2].Label:AppResources.Placeholder).FromCurrentTo(outputCulture) },
                {"T<S22>",((Series.Count>3 && Series[3].IsVisible)?Series[3].Label:AppResources.Placeholder).FromCurrentTo(outputCulture) },
                {"T<S31>",((Series.Count>4 && Series[4].IsVisible)?Series[4].Label:AppResources.Placeholder).FromCurrentTo(outputCulture) },
                {"T<S32>",((Series.Count>5 && Series[5].IsVisible)?Series[5].Label:AppResources.Placeholder).FromCurrentTo(outputCulture) },
                {"T<S41>",((Series.Count>6 && Series[6].IsVisible)?Series[6].Label:AppResources.Placeholder).FromCurrentTo(outputCulture) },
                {"T<S42>",((Series.Count>7 && Series[7].IsVisible)?Series[7].Label:AppResources.Placeholder).FromCurrentTo(outputCulture) },
                {"T<TB1>",((Series.Count>8 && Series[8].IsVisible)?Series[8].Label:AppResources.Placeholder).FromCurrentTo(outputCulture) },
                {"T<TB2>",((Series.Count>9 && Series[9].IsVisible)?Series[9].Label:AppResources.Placeholder).FromCurrentTo(outputCulture) },
                {"T<TB3>",((Series.Count>10 && Series[10].IsVisible)?Series[10].Label:AppResources.Placeholder).FromCurrentTo(outputCulture) },
                {"T<TB4>",((Series.Count>11 && Series[11].IsVisible)?Series[11].Label:AppResources.Placeholder).FromCurrentTo(outputCulture) },
                {"T<AvgTotal>", ((Series.Count > 12 && Series[12].IsVisible) ? Series[12].Label : AppResources.Placeholder).FromCurrentTo(outputCulture) }
            };
        }
    }
}
