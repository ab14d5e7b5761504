/*
 * Checks that the burst popup refuses to fire until CanFireBurst is set, then passes the chosen
 * length to FireAcquisitionAction.
 */
using System.Threading.Tasks;
using Quavatia.ViewModels;
using Quavatia.ViewModels.SystemSpecific.QE.QE2008;
using Xunit;

namespace Quavatia.Tests.ViewModels
{
    [Collection("App")]
    public class BurstPopupTests
    {
        /// <summary>
        /// Asking for the fixture makes xUnit create the shared AppFixture first.
        /// </summary>
        public BurstPopupTests(AppFixture fixture)
        {
        }

        [Fact]
        public async Task BurstIsFiredForTheChosenLengthOnlyWhenItCanBe()
        {
            var fired = new TaskCompletionSource<int>();
            var burst = new BurstPopupViewModel
            {
                Status = new BurstStatus(),
                FireAcquisitionAction = seconds => { fired.TrySetResult(seconds); return Task.FromResult(true); }
            };
            burst.BurstLengthSetting.SettingValue = 3;

            // With CanFireBurst not yet set, the command is refused.
            Assert.False(burst.FireAcquisitionCommand.CanExecute(null));
            burst.CanFireBurst = true;
            Assert.True(burst.FireAcquisitionCommand.CanExecute(null));

            burst.FireAcquisitionCommand.Execute(null);

            // The 3 set on BurstLengthSetting arrives as the action's seconds argument.
            Assert.Equal(3, await fired.Task.WaitAsync(System.TimeSpan.FromSeconds(5)));
        }
    }
}
