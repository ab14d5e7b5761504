using System.Linq;
using System.Threading.Tasks;
using Quavatia.ViewModels.SystemSpecific.QE.QE2008;
using Xunit;
using static Quavatia.Tests.AppFixture;
using static Quavatia.Tests.Offline.FakeQE2008W;

namespace Quavatia.Tests.Offline
{
    [Collection("App")]
    public class CPPTests
    {
        readonly AppFixture fixture;

        public CPPTests(AppFixture fixture) => this.fixture = fixture;

        [Fact]
        public async Task BurstAcquisitionPlotsTheReplayedBurstOfEachSensor()
        {
            await using var set = await OpenAsync(fixture, 2);
            var cpp = set.Page<CPPViewModel>(0);
            await Until(() => cpp.BurstViewModel.FireAcquisitionCommand.CanExecute(null));

            cpp.BurstViewModel.BurstLengthSetting.SettingValue = 1;
            cpp.BurstViewModel.FireAcquisitionCommand.Execute(null);

            await Until(() => cpp.BurstProcess.Status == BurstStatus.BurstProcessStatus.Finished, 30);
            Assert.Equal(8, cpp.Series.Count);
            Assert.All(cpp.Series, series =>   // a second of 1 ms samples, read from each sensor in turn
            {
                Assert.Equal(1000, series.History.Count);
                Assert.InRange(series.History.Last().X - series.History.First().X, 0.99, 1.0);
                Assert.True(series.History.Max(point => point.Y) > 0);
            });
        }
    }
}
