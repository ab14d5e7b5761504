using System.Linq;
using System.Threading.Tasks;
using Quavatia.ViewModels;
using Quavatia.Views;
using Quavatia.Views.Components;
using Xunit;

namespace Quavatia.Tests.Views
{
    [Collection("App")]
    public class ChartWidgetTests
    {
        readonly AppFixture fixture;
        readonly ScanListViewModel list;

        public ChartWidgetTests(AppFixture fixture)
        {
            this.fixture = fixture;
            list = (ScanListViewModel)fixture.DeviceList.BindingContext;
        }

        [Fact]
        public async Task ChartHandsItsViewModelItsActionsAndOpensTheCsvImport()
        {
            var booster = list.OfflineQEBooster;
            await booster.ActivateAsync();
            try
            {
                var clamping = (ApplicationView)booster.DeviceModel.MenuView.First().Children.First().View;
                var chart = clamping.Pages.Select(page => page.View).OfType<ChartWidget>().Single();
                var chartModel = (DataLoggerBase)chart.BindingContext;

                Assert.NotNull(chartModel.SuspendDrawingAction);
                Assert.NotNull(chartModel.ResumeDrawingAction);
                Assert.NotNull(chartModel.GetChartScreenshotFunc);

                chartModel.ShowLoadFilePopupCommand.Execute(null);

                var popup = AppFixture.Newest<LoadFilePopupContent>(fixture.App.MainPage);
                Assert.Same(chartModel.ImportFileViewModel, popup.BindingContext);
            }
            finally
            {
                await booster.DeactivateAsync();
            }
        }
    }
}
