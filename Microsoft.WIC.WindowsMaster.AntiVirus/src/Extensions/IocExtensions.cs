using Defender;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.WIC.WindowsMaster.AntiVirus.ViewModels;

namespace Microsoft.WIC.WindowsMaster.AntiVirus.Extensions
{
    public static class IocExtensions
    {
        /// <summary>
        /// Registers the engine and one shared view model, so every page sees the same scan.
        /// </summary>
        public static IServiceCollection AddAntiVirusService(this IServiceCollection serviceCollection)
        {
            return serviceCollection.AddSingleton<DefenderEngine>()
                .AddSingleton<AntiVirusViewModel>();
        }
    }
}
