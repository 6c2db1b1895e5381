using System;
using System.IO;
using System.Text.Json;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.WIC.CommonLibs.AutoUpdate;
using Microsoft.WIC.CommonLibs.Schema;

namespace Microsoft.WIC.WindowsMaster.Common.Extensions
{
    public static class IocExtensions
    {
        /// <summary>
        /// Registers logging (Debug output), the telemetry client, the app's AppTelemetry read from
        /// appsettings.json beside the program, and the update service. The default telemetry
        /// configuration has no connection string, so nothing is sent.
        /// </summary>
        public static IServiceCollection AddCommonService(this IServiceCollection serviceCollection)
        {
            return serviceCollection.AddLogging(builder => builder.AddDebug())
                .AddSingleton(s => new TelemetryClient(TelemetryConfiguration.CreateDefault()))
                .AddSingleton(s => JsonSerializer.Deserialize<AppTelemetry>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "appsettings.json"))))
                .AddSingleton<AutoUpdateService>();
        }
    }
}
