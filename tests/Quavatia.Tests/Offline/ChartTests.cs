/*
 * Opens the fake set's first application, finds the chart page's own round buttons and drives the
 * live chart through them: start, stop and clear. It checks that plotting fills every series, that
 * the series stop growing once stopped, and that clear empties them.
 */
using System.Linq;
using System.Threading.Tasks;
using Quavatia.ViewModels;
using Xunit;
using static Quavatia.Tests.AppFixture;
using static Quavatia.Tests.Offline.FakeQE2008W;

namespace Quavatia.Tests.Offline
{
    /// <summary>
    /// Shares the "App" collection, so it runs one test at a time with the other App tests against
    /// one AppFixture.
    /// </summary>
    [Collection("App")]
    public class ChartTests
    {
        readonly AppFixture fixture;

        public ChartTests(AppFixture fixture) => this.fixture = fixture;

        [Fact]
        public async Task LiveChartPlotsWhileStartedAndClears()
        {
            await using var set = await OpenAsync(fixture, 0);
            var chart = set.Page<ChartViewModel>(1);
            var controls = AppFixture.Find<Quavatia.Views.ChartControls>(((Quavatia.Views.ApplicationView)set.Application.View).Pages[1].View);
            var (startStop, clear) = (Button(controls, 1), Button(controls, 2));   // the chart's own controls, as tapped
            // Nothing has been plotted yet, so Clear starts disabled.
            Assert.False(clear.Command.CanExecute(null));

            startStop.Command.Execute(null);
            await Until(() => chart.Series.Count == 13 && chart.Series.All(series => series.History.Count > 3));   // 8 sensors, 4 tie bars, the average
            startStop.Command.Execute(null);
            var plotted = chart.Series.Select(series => series.History.Count).ToList();
            // Gives a running chart time to add points; an unchanged count snapshot afterwards
            // shows plotting stopped.
            await Task.Delay(300);
            Assert.Equal(plotted, chart.Series.Select(series => series.History.Count));   // stopped: nothing more is plotted

            clear.Command.Execute(null);
            await Until(() => chart.Series.All(series => series.History.Count == 0));
        }

        /// <summary>
        /// Picks the index-th CircularButton among the controls' direct children, in their order;
        /// here index 1 is start/stop and 2 is clear.
        /// </summary>
        internal static Quavatia.CustomControls.CircularButton Button(Quavatia.Views.ChartControls controls, int index) =>
            controls.Children.OfType<Quavatia.CustomControls.CircularButton>().ElementAt(index);
    }
}
