using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.ApplicationInsights;
using Microsoft.Extensions.DependencyInjection;

namespace Microsoft.WIC.WindowsMaster.Common.Extensions
{
    public static class CommonExtensions
    {
        /// <summary>
        /// Runs the function on every service registered in Ioc.Default whose type is a T, found
        /// through the IServiceCollection that the container holds. All of them run, even after
        /// one fails; the result is true only when every one returned true.
        /// </summary>
        public static bool IocRunAll<T>(Func<T, bool> func)
        {
            var results = Ioc.Default.GetRequiredService<IServiceCollection>()
                .Select(x => x.ServiceType)
                .Where(x => typeof(T).IsAssignableFrom(x))
                .Distinct()
                .Select(x => func((T)Ioc.Default.GetRequiredService(x)))
                .ToList();
            return results.All(x => x);
        }

        /// <summary>
        /// Tracks an event whose properties are given as a flat array: key, value, key, value.
        /// </summary>
        public static void TrackEvent(this TelemetryClient telemetryClient, string eventName, string[] properties)
        {
            var dictionary = new Dictionary<string, string>();
            for (int i = 0; i + 1 < properties.Length; i += 2)
            {
                dictionary[properties[i]] = properties[i + 1];
            }
            telemetryClient.TrackEvent(eventName, dictionary);
        }
    }
}
