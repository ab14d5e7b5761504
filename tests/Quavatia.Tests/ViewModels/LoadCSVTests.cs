using System;
using System.IO;
using System.Threading.Tasks;
using Quavatia.ViewModels;
using Xamarin.Essentials;
using Xunit;

namespace Quavatia.Tests.ViewModels
{
    [Collection("App")]
    public class LoadCSVTests
    {
        public LoadCSVTests(AppFixture fixture)
        {
        }

        [Fact]
        public async Task PickedFileShowsTheLineFeedAndDelimiterDetectedInIt()
        {
            var path = Path.Combine(Path.GetTempPath(), $"quavatia-{Guid.NewGuid()}.csv");
            File.WriteAllText(path, "Time;1.1;1.2\n0;10;11\n1;12;13\n");
            var csv = new LoadCSVPopupViewModel();
            try
            {
                FilePicker.NextPick = path;
                csv.LoadFile.Execute(null);
                await AppFixture.Until(() => csv.CSVInfo != null, 2);

                Assert.Equal("\n", csv.DetectedLineFeedSeparator);
                Assert.Equal(";", csv.DetectedDelimiter);
                Assert.Equal("\\n", csv.LineFeedSeparator.SettingValue);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
