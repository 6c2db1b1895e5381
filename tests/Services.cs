using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.WIC.USBScan.Service.Extensions;
using Microsoft.WIC.WindowsMaster.Common.Interfaces;
using Xunit;

namespace USBScan.Tests
{
    /// <summary>
    /// A startup check whose answer a test sets.
    /// </summary>
    public class Check : IInitializable
    {
        public bool Result = true;
        public int Runs;

        public bool Initialize()
        {
            Runs++;
            return Result;
        }
    }

    public class FirstCheck : Check { }

    public class LastCheck : Check { }

    /// <summary>
    /// Ioc.Default can be configured once per process: every test that uses it shares this
    /// configuration, joined as App joins it, with one check before the project's services and one
    /// after them.
    /// </summary>
    public class Services
    {
        public Services()
        {
            var serviceCollection = new ServiceCollection();
            serviceCollection.AddSingleton<FirstCheck>()
                .AddSingleton<IServiceCollection>(serviceCollection)
                .AddUSBScanService()
                .AddSingleton<LastCheck>();
            Ioc.Default.ConfigureServices(serviceCollection.BuildServiceProvider());
        }
    }

    [CollectionDefinition(nameof(Services))]
    public class ServicesCollection : ICollectionFixture<Services> { }
}
