/*
 * Activates the offline booster, finds the one ChartWidget among the pages of its first
 * application view, and checks that the widget has given its view model the delegates to suspend
 * and resume drawing and to take a screenshot.
 */
using System.Linq;
using System.Threading.Tasks;
using Quavatia.ViewModels;
using Quavatia.Views;
using Xunit;

namespace Quavatia.Tests.Views
{
    [Collection("App")]
    public class ChartWidgetTests
    {
        readonly ScanListViewModel list;

        public ChartWidgetTests(AppFixture fixture)
        {
            list = (ScanListViewModel)fixture.DeviceList.BindingContext;
        }

        [Fact]
        public async Task ChartHandsItsViewModelItsActions()
        {
            var booster = list.OfflineQEBooster;
            await booster.ActivateAsync();
            try
            {
                // The first menu entry's first child holds the clamping application view.
                var clamping = (ApplicationView)booster.DeviceModel.MenuView.First().Children.First().View;
                // Single fails if no chart or more than one chart is found.
                var chart = clamping.Pages.Select(page => page.View).OfType<ChartWidget>().Single();
                var chartModel = (DataLoggerBase)chart.BindingContext;

                Assert.NotNull(chartModel.SuspendDrawingAction);
                Assert.NotNull(chartModel.ResumeDrawingAction);
                Assert.NotNull(chartModel.GetChartScreenshotFunc);
            }
            finally
            {
                // Deactivating in finally leaves the booster inactive for the next test even when
                // an assertion fails.
                await booster.DeactivateAsync();
            }
        }
    }
}
