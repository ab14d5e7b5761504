/*
 * Writes a small semicolon-separated CSV with "\n" line ends to a temporary file, opens the
 * offline QE2008-W set, opens the clamping chart's load popup and picks that file through the file
 * picker. It then checks the file name, line feed and delimiter the popup detected. The finally
 * block deletes the file even when an assertion fails.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Quavatia.ViewModels;
using Quavatia.Views;
using Quavatia.Views.Components;
using Xamarin.Essentials;
using Xunit;

namespace Quavatia.Tests.ViewModels
{
    [Collection("App")]
    public class LoadCSVTests
    {
        readonly AppFixture fixture;

        public LoadCSVTests(AppFixture fixture) => this.fixture = fixture;

        [Fact]
        public async Task CsvPickedFromTheChartsLoadIconShowsTheLineFeedAndDelimiterDetectedInIt()
        {
            // The Guid in the name keeps parallel or repeated runs from sharing a file.
            var path = Path.Combine(Path.GetTempPath(), $"quavatia-{Guid.NewGuid()}.csv");
            File.WriteAllText(path, "Time;1.1;1.2\n0;10;11\n1;12;13\n");
            try
            {
                // await using closes the set when the try block ends, before the file is deleted.
                await using var set = await Offline.FakeQE2008W.OpenAsync(fixture, 0);
                var controls = AppFixture.Find<ChartControls>(((ApplicationView)set.Application.View).Pages[1].View);
                Offline.ChartTests.Button(controls, 4).Command.Execute(null);   // the clamping chart's load icon
                var csv = (LoadCSVPopupViewModel)AppFixture.Newest<LoadFilePopupContent>(fixture.App.MainPage).BindingContext;

                // Set before the tap so the picker returns this path.
                FilePicker.NextPick = path;
                Export.ExportTests.Tap(fixture, Quavatia.Resx.AppResources.SelectFile);
                // CSVInfo is filled once the picked file has been read, which ends the wait.
                await AppFixture.Until(() => csv.CSVInfo != null, 2);

                Assert.Equal(Path.GetFileName(path), csv.FileName.SettingValue);
                Assert.Equal("\n", csv.DetectedLineFeedSeparator);
                Assert.Equal(";", csv.DetectedDelimiter);
                // The setting shows the escaped two-character text, while
                // DetectedLineFeedSeparator holds the real newline.
                Assert.Equal("\\n", csv.LineFeedSeparator.SettingValue);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
