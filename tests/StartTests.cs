/*
 * Tests the startup check that CommonExtensions.IocRunAll runs over the IInitializable services in
 * the shared Ioc container. It should pass when all are ready, and fail, while still running the
 * later checks, when FirstCheck reports false.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.WIC.WindowsMaster.Common.Extensions;
using Microsoft.WIC.WindowsMaster.Common.Interfaces;
using Xunit;

namespace USBScan.Tests
{
    [Collection(nameof(Services))]
    public class StartTests
    {
        [Fact]
        public void StartupCheckPassesWhenEveryServiceIsReady()
        {
            Assert.True(CommonExtensions.IocRunAll<IInitializable>(x => x.Initialize()));
        }

        [Fact]
        public void StartupCheckFailsWhenOneFailsAndStillRunsTheRest()
        {
            var first = Ioc.Default.GetRequiredService<FirstCheck>();
            var last = Ioc.Default.GetRequiredService<LastCheck>();
            // The run count is read first because the container is shared, so LastCheck may
            // already have run in other tests.
            var runs = last.Runs;
            first.Result = false;
            try
            {
                Assert.False(CommonExtensions.IocRunAll<IInitializable>(x => x.Initialize()));
                Assert.Equal(runs + 1, last.Runs);
            }
            finally
            {
                // Restored in finally so the shared FirstCheck does not make later tests fail.
                first.Result = true;
            }
        }
    }
}
