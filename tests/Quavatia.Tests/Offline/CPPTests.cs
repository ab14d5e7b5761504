/*
 * Fires 2 s and then 3 s bursts from the CPP chart's burst icon on the fake QE2008-W. After each
 * burst finishes, every one of the eight series must hold that many seconds of 1 ms samples, with
 * some positive value.
 */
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
        public async Task BurstsFiredFromTheChartsBurstIconPlotTheReplayedBurstOfEachSensor()
        {
            // Application 2 is the CPP application.
            await using var set = await OpenAsync(fixture, 2);
            var cpp = set.Page<CPPViewModel>(0);
            var controls = Find<Quavatia.Views.ChartControls>(((Quavatia.Views.ApplicationView)set.Application.View).Pages[0].View);
            // Two lengths are fired in a row on the same chart, so a second burst must replace the
            // first burst's points rather than add to them.
            foreach (int seconds in new[] { 2, 3 })
            {
                var burst = ChartTests.Button(controls, 6);
                burst.Command.Execute(burst.CommandParameter);   // the burst icon shows its length picker and fire button
                var burstView = Find(controls, cpp.BurstViewModel);
                // The picker index is seconds − 1, so 2 s selects index 1 and 3 s selects index 2.
                Find<Syncfusion.XForms.ComboBox.SfComboBox>(burstView).SelectedIndex = seconds - 1;
                var fire = All<Quavatia.CustomControls.CircularButton>(burstView).Last();
                // Fire is only pressed once its command allows it.
                await Until(() => fire.Command.CanExecute(null));
                fire.Command.Execute(null);

                // A burst may take up to 30 s to finish.
                await Until(() => cpp.BurstProcess.Status == BurstStatus.BurstProcessStatus.Finished, 30);
                Assert.Equal(8, cpp.Series.Count);
                Assert.All(cpp.Series, series =>   // the chosen seconds of 1 ms samples, read from each sensor in turn
                {
                    // 2 s of 1 ms samples gives 2000 points per series.
                    Assert.Equal(seconds * 1000, series.History.Count);
                    // 2000 points at 1 ms apart span 1.999 s, which falls inside [1.99, 2].
                    Assert.InRange(series.History.Last().X - series.History.First().X, seconds - 0.01, seconds);
                    Assert.True(series.History.Max(point => point.Y) > 0);
                });
            }
        }
    }
}
