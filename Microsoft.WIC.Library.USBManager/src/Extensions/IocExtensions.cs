/*
 * Registers USBManager as a singleton, so its constructor starts the watchers once per container.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Microsoft.WIC.Library.USBManager.Extensions
{
	public static class IocExtensions
	{
		public static IServiceCollection AddUSBManagerService(this IServiceCollection serviceCollection)
		{
			return serviceCollection.AddSingleton<USBManager>();
		}
	}
}
