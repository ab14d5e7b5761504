/*
 * End-to-end tests drive the export dialog, the chart's save and load icons, the import popup and
 * the service certificate, then read back the file the app produced. Most tests open an
 * application of the fake QE2008-W through WithFakeQE2008W and call Save. Save ticks one format,
 * presses Save and briefly replaces FileUtil.ShareFileAsync to capture both the shared path and a
 * snapshot of the screen at that moment. CSV files are split with the current culture's list
 * separator, PDFs are read as text with PdfPig, and each file read is deleted. Static
 * QEParametersModel settings that a test changes are restored in finally blocks so later tests see
 * the old values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Quavatia.CustomControls;
using Quavatia.Models;
using Quavatia.Resx;
using Quavatia.Util.FileExporter;
using Quavatia.ViewModels;
using Quavatia.ViewModels.SystemSpecific.QE;
using Quavatia.ViewModels.SystemSpecific.QE.Bending_Beam_Calibration;
using Quavatia.Views;
using Quavatia.Views.Components;
using Quavatia.Views.Components.Settings;
using Quavatia.Views.SystemSpecific.QE.Bending_Beam_Calibration;
using Quavatia.Views.SystemSpecific.QE.QE2008;
using UglyToad.PdfPig;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace Quavatia.Tests.Export
{
    /// <summary>
    /// xUnit never runs tests of one collection in parallel, so these tests can swap the static
    /// FileUtil hooks and share the fake device without racing the other "App" classes.
    /// </summary>
    [Collection("App")]
    public class ExportTests
    {
        // Where the user finds a shared file: "shared/" in the app's data folder.
        static readonly string SharedFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            Assembly.GetEntryAssembly().GetName().Name, "shared");

        /// <summary>
        /// For example, "," in en-US and ";" in many European cultures; the CSV check only passes
        /// if the exporter writes its cells with this same separator.
        /// </summary>
        static readonly string Separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;

        /// <summary>
        /// The shared app fixture; popups are searched for under its App.MainPage.
        /// </summary>
        readonly AppFixture fixture;

        public ExportTests(AppFixture fixture) => this.fixture = fixture;

        // Connects the fake QE2008-W from the device list and opens one of its applications (clamping analysis unless
        // told otherwise); then disconnects it.
        async Task WithFakeQE2008W(Func<ApplicationView, Task> use, int application = 0)
        {
            // await using disposes the set when use returns or throws, so a failed assertion still
            // ends with the device disconnected.
            await using var set = await Offline.FakeQE2008W.OpenAsync(fixture, application);
            await use((ApplicationView)set.Application.View);
        }

        // In the export dialog: ticks one extension, writes the comment, names the file and saves; returns the file the
        // user finds once the app has shared it, and what `seen` read on the screen as it was shared.
        async Task<(string, T)> Save<T>(Command openDialog, string extension, Func<T> seen, string comment = null)
        {
            // The command is expected to push an ExportSettingPopup onto the main page; the newest
            // one is taken so that a popup left over from an earlier test is not searched.
            openDialog.Execute(null);
            var popup = AppFixture.Newest<ExportSettingPopup>(fixture.App.MainPage);
            var save = AppFixture.Find<CircularButton>(popup);
            // Every box is cleared first, so the disabled-Save check holds whatever formats the
            // dialog ticks by default.
            foreach (var box in AppFixture.All<CheckBox>(popup))
                box.IsChecked = false;
            Assert.False(save.IsEnabled);   // Save follows the ticks
            // Each box is bound to an IFileExporter, and only the boxes whose ExtensionShortLabel
            // equals extension (such as "csv" or "pdf") end up ticked.
            foreach (var box in AppFixture.All<CheckBox>(popup))
                box.IsChecked = ((IFileExporter)box.BindingContext).ExtensionShortLabel == extension;
            Assert.True(save.IsEnabled);
            // The comment goes only into the editor bound to the PDF exporter; Single throws when
            // there is no such editor or more than one. The file name set next carries a new GUID,
            // so no run reuses or overwrites an earlier export.
            if (comment != null)
                AppFixture.All<Editor>(popup).Single(editor => editor.BindingContext is PDFFileExporter).Text = comment;
            ((TextEntrySetting)AppFixture.Find<TextEntrySettingView>(popup).BindingContext).SettingValue = $"export-{Guid.NewGuid():N}";

            // Completed by the hook below once the app shares the file; Save awaits this task
            // instead of the command.
            var shared = new TaskCompletionSource<(string, T)>();
            // The original delegate is kept so the hook can call through to it and so it can be
            // put back afterwards.
            var share = FileUtil.ShareFileAsync;
            // seen() runs before the real share, so the snapshot shows the screen as the export
            // reached sharing. The original share then runs so the file really reaches the shared
            // folder, and only after that is the result set.
            FileUtil.ShareFileAsync = async (path, bounds) =>
            {
                T onScreen = seen();
                await share(path, bounds);
                // Only the file name is kept from the app's path; the user's copy is looked up
                // under SharedFolder.
                shared.SetResult((Path.Combine(SharedFolder, Path.GetFileName(path)), onScreen));
            };
            try
            {
                // Execute gives no task to await, so the result arrives through the hook.
                save.Command.Execute(save.CommandParameter);
                // WaitAsync throws a TimeoutException after 60 s if nothing is shared, so the test
                // fails instead of hanging.
                return await shared.Task.WaitAsync(TimeSpan.FromSeconds(60));
            }
            finally
            {
                // Restored in finally, so a timeout or a failed assertion does not leave the
                // capturing hook in place for later tests.
                FileUtil.ShareFileAsync = share;
            }
        }

        // The text of a PDF the user found (which is then deleted).
        static string PdfText(string path)
        {
            string text;
            // The document is closed at the end of this block before the file is deleted, because
            // File.Delete can fail on a file that is still open.
            using (var pdf = PdfDocument.Open(path))
            {
                // Page texts are joined with spaces, and the assertions search this single string
                // for substrings.
                text = string.Join(" ", pdf.GetPages().Select(page => page.Text));
            }
            File.Delete(path);
            return text;
        }

        /// <summary>
        /// Checks that each sensor's strain shown on screen at export time appears in the CSV row
        /// that carries the sensor's label.
        /// </summary>
        [Fact]
        public async Task ClampingCsvHoldsTheValuesOfTheFakeSensors()
        {
            await WithFakeQE2008W(async clamping =>
            {
                var measurement = (QEMeasurementViewModel)clamping.Pages[0].View.BindingContext;
                await Task.Delay(500);   // the fake replays a value every 100 ms

                // The snapshot pairs each label with the displayed strain string parsed as float.
                // It is taken inside the share hook, so it matches the values that were written,
                // not values replayed later.
                var (path, shown) = await Save(measurement.OpenExportDialog, "csv", () => measurement.ClampingModel.Sensors
                    .Select(sensor => (sensor.Label, float.Parse(sensor.GetMeasurement[MeasurementType.Strain].ValueString))).ToList());

                // Each line becomes a cell array: cell 0 is compared with the label and cell 1
                // with the value.
                var rows = File.ReadAllLines(path).Select(line => line.Split(Separator)).ToList();
                File.Delete(path);
                // The fake set reports eight clamping sensors.
                Assert.Equal(8, shown.Count);
                // Both sides are parsed with float.Parse in the current culture, so "12.30" in the
                // file and "12.3" on screen still compare equal.
                Assert.All(shown, sensor => Assert.Contains(rows, cells => cells[0] == sensor.Label && float.Parse(cells[1]) == sensor.Item2));
            });
        }

        [Fact]
        public async Task ClampingPdfReportHoldsTheOperatorMachineAndCommentGiven()
        {
            // The operator and machine settings are static and outlive this test, so their old
            // values are kept to restore.
            string operatorName = QEParametersModel.OperatorName.SettingValue, machine = QEParametersModel.MachineName.SettingValue;
            try
            {
                await WithFakeQE2008W(async clamping =>
                {
                    QEParametersModel.OperatorName.SettingValue = "Lovelace";
                    QEParametersModel.MachineName.SettingValue = "Press-7";
                    var measurement = (QEMeasurementViewModel)clamping.Pages[0].View.BindingContext;

                    // The snapshot function returns 0 because this test checks the PDF text, not
                    // the screen.
                    var (path, _) = await Save(measurement.OpenExportDialog, "pdf", () => 0, "Tie bars checked");

                    string text = PdfText(path);
                    Assert.Contains("Lovelace", text);
                    Assert.Contains("Press-7", text);
                    Assert.Contains("Tie bars checked", text);
                });
            }
            finally
            {
                // Restored even if the export or an assertion fails.
                QEParametersModel.OperatorName.SettingValue = operatorName;
                QEParametersModel.MachineName.SettingValue = machine;
            }
        }

        /// <summary>
        /// Same check as the clamping report, but on the bending application, which opens with
        /// application: 1 below.
        /// </summary>
        [Fact]
        public async Task BendingPdfReportHoldsTheMachineAndCommentGiven()
        {
            // Only the machine name is changed here, so only it is saved and restored.
            string machine = QEParametersModel.MachineName.SettingValue;
            try
            {
                await WithFakeQE2008W(async bendingView =>
                {
                    QEParametersModel.MachineName.SettingValue = "Press-9";
                    var bending = (Quavatia.ViewModels.SystemSpecific.QE.QE2008.BendingViewModel)bendingView.Pages[0].View.BindingContext;
                    await Task.Delay(500);

                    var (path, _) = await Save(bending.OpenExportDialog, "pdf", () => 0, "Bars bent");

                    string text = PdfText(path);
                    Assert.Contains("Press-9", text);
                    Assert.Contains("Bars bent", text);
                }, application: 1);
            }
            finally
            {
                QEParametersModel.MachineName.SettingValue = machine;
            }
        }

        // The chart's save icon, which opens the export dialog, and its load icon, which opens the load-file popup.
        static CircularButton SaveIcon(ApplicationView clamping) => Offline.ChartTests.Button(AppFixture.Find<ChartControls>(clamping.Pages[1].View), 3);
        static CircularButton LoadIcon(ApplicationView clamping) => Offline.ChartTests.Button(AppFixture.Find<ChartControls>(clamping.Pages[1].View), 4);

        // Taps the button with the given text in the newest load-file popup.
        internal static void Tap(AppFixture fixture, string text) =>
            AppFixture.All<Quavatia.CustomControls.Button>(AppFixture.Newest<LoadFilePopupContent>(fixture.App.MainPage))
                .First(button => button.Text == text).Command.Execute(null);

        // Each series' points by time (the last one plotted at a time), as the CSV keeps them: in single precision.
        static List<string> Points(DataLoggerBase chart) => chart.Series
            .Select(series => series.Label + ": " + string.Join(" ", series.History.GroupBy(p => (float)p.X).OrderBy(at => at.Key)
                .Select(at => $"{at.Key}/{(float)at.Last().Y}")))
            .ToList();

        /// <summary>
        /// Records the chart for about a second, exports it to CSV, loads that file back through
        /// the load popup, and expects identical points.
        /// </summary>
        [Fact]
        public async Task ChartCsvExportedAndImportedAgainGivesTheSameSeries()
        {
            await WithFakeQE2008W(async clamping =>
            {
                var chart = (QEChartViewModel)clamping.Pages[1].View.BindingContext;
                await Task.Delay(500);
                // Start, wait, stop: the fake's replayed values fill the series for about a
                // second.
                chart.StartStopCommand.Execute(null);
                await Task.Delay(1000);
                chart.StartStopCommand.Execute(null);
                // Snapshot taken before export, to compare with what the import plots.
                var plotted = Points(chart);

                var (path, _) = await Save(SaveIcon(clamping).Command, "csv", () => 0);
                // The fake file picker returns this path on its next pick, so "select file" loads
                // the exported CSV.
                FilePicker.NextPick = path;
                var import = chart.ImportFileViewModel;
                LoadIcon(clamping).Command.Execute(null);
                Tap(fixture, AppResources.SelectFile);
                // Each step waits for the import view model to allow the next command before its
                // button is tapped.
                await AppFixture.Until(() => import.ParseFileCommand.CanExecute(null));
                Tap(fixture, AppResources.Next);
                await AppFixture.Until(() => import.LoadDataCommand.CanExecute(null));
                Tap(fixture, AppResources.LoadFile);
                // The file is deleted only after LoadFile, which has read it by then.
                File.Delete(path);

                Assert.True(chart.HasOfflineData);
                Assert.Equal(Path.GetFileName(path), chart.FileName);
                // Thirteen series were plotted, so an empty or partial chart cannot pass the
                // comparison.
                Assert.Equal(13, plotted.Count);
                // Points groups by single-precision X and keeps the last Y at each time, so values
                // that lose double precision in the CSV still compare equal.
                Assert.Equal(plotted, Points(chart));
                // Offline data is cleared so later tests on the shared app start with an empty
                // chart.
                chart.ClearCommand.Execute(null);
            });
        }

        [Fact]
        public async Task ChartPdfReportHoldsTheChartAndTheCommentGiven()
        {
            await WithFakeQE2008W(async clamping =>
            {
                var chart = (QEChartViewModel)clamping.Pages[1].View.BindingContext;
                // The chart page is selected with its view and its second icon, the way tapping
                // that icon would, before recording starts.
                clamping.ChangePageCommand.Execute(new List<object> { clamping.Pages[1].View, AppFixture.All<ApplicationViewIcon>(clamping).ElementAt(1) });
                chart.StartStopCommand.Execute(null);
                await Task.Delay(500);
                chart.StartStopCommand.Execute(null);

                var (path, _) = await Save(SaveIcon(clamping).Command, "pdf", () => 0, "Chart checked");

                using (var pdf = PdfDocument.Open(path))
                {
                    Assert.Contains("Chart checked", string.Join(" ", pdf.GetPages().Select(page => page.Text)));
                    // At least one image must be embedded in some page, so a text-only report
                    // fails.
                    Assert.NotEmpty(pdf.GetPages().SelectMany(page => page.GetImages()));
                }
                // Deleted after the using block, once the PDF is closed.
                File.Delete(path);
                chart.ClearCommand.Execute(null);
            });
        }

        [Fact]
        public async Task FileThatCannotBeParsedLoadsNothingAndLeavesTheFileNameEmpty()
        {
            // A unique temporary name, so parallel or repeated runs never read someone else's
            // file.
            var path = Path.Combine(Path.GetTempPath(), $"quavatia-{Guid.NewGuid()}.csv");
            File.WriteAllText(path, "no measurement here");
            try
            {
                await WithFakeQE2008W(async clamping =>
                {
                    var chart = (QEChartViewModel)clamping.Pages[1].View.BindingContext;
                    var series = chart.Series;
                    var import = chart.ImportFileViewModel;

                    FilePicker.NextPick = path;
                    import.LoadFile.Execute(null);
                    // A non-null CSVInfo marks that the parse attempt has ended, so the checks
                    // below see its final state.
                    await AppFixture.Until(() => import.CSVInfo != null);

                    // The failed file's name must not be shown as loaded.
                    Assert.Equal("", import.FileName.SettingValue);
                    Assert.False(import.ParseFileCommand.CanExecute(null));
                    Assert.False(import.LoadDataCommand.CanExecute(null));
                    Assert.False(chart.HasOfflineData);
                    // The chart keeps the very same series collection, so nothing was replaced by
                    // the failed import.
                    Assert.Same(series, chart.Series);
                });
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public async Task ServiceCertificateHoldsTheSubsidiarySerialNumberAndOperator()
        {
            // The model string given here is expected to appear in the certificate, as the last
            // assertion checks.
            var report = new ReportCreationViewModel("QE1008-W");
            report.SubsidiaryPicker.SettingValue = "ALRANIA UK Ltd";
            // A fresh serial number makes the text match specific to this run.
            report.SerialNumber.SettingValue = $"SN{Guid.NewGuid():N}";
            report.ServiceCheckOperatorName.SettingValue = "Hopper";

            var launched = new TaskCompletionSource<string>();
            // Same capture pattern as Save, but the certificate is launched instead of shared, so
            // LaunchFileAsync is hooked and restored.
            var launch = FileUtil.LaunchFileAsync;
            FileUtil.LaunchFileAsync = async path =>
            {
                await launch(path);
                launched.SetResult(Path.Combine(SharedFolder, Path.GetFileName(path)));
            };
            string text;
            try
            {
                report.CreateCertificateCommand.Execute(null);
                // PdfText also deletes the file once its text is read.
                text = PdfText(await launched.Task.WaitAsync(TimeSpan.FromSeconds(60)));
            }
            finally
            {
                // Restored in finally, so a timeout does not leave the hook in place.
                FileUtil.LaunchFileAsync = launch;
            }

            Assert.Contains("ALRANIA UK Ltd", text);
            Assert.Contains(report.SerialNumber.SettingValue, text);
            Assert.Contains("Hopper", text);
            Assert.Contains("QE1008-W", text);
        }

        [Fact]
        public void ServiceCertificateShowsTheAddressAndContactFieldsWhenPredefinedValuesAreSwitchedOff()
        {
            var popup = new ReportCreationPopup { BindingContext = new ReportCreationViewModel("QE1008-W") };   // as the beam tool shows it

            AppFixture.Find<SettingsSwitchItem>(popup).IsOn = false;   // the switch's row tapped

            Assert.Equal(9, AppFixture.All<TextEntrySettingView>(popup).Count(view => view.IsVisible));   // with operator and serial number
            // A label showing that full type name would mean some Text was bound to a setting
            // object itself, whose default ToString gives that name, instead of to its value.
            Assert.DoesNotContain(AppFixture.All<Xamarin.Forms.Label>(popup), label => label.Text == typeof(TextEntrySetting).FullName);
        }
    }
}
