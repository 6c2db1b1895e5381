using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Microsoft.WIC.WindowsMaster.Common.Extensions
{
    public static class IocExtensions
    {
        /// <summary>
        /// Registers logging (Debug output) and the telemetry client. The default telemetry
        /// configuration has no connection string, so nothing is sent.
        /// </summary>
        public static IServiceCollection AddCommonService(this IServiceCollection serviceCollection)
        {
            return serviceCollection.AddLogging(builder => builder.AddDebug())
                .AddSingleton(s => new TelemetryClient(TelemetryConfiguration.CreateDefault()));
        }
    }
}
