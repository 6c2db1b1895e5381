/*
 * Sets up the USB scan service's dependency injection by chaining the common, antivirus and USB
 * manager registrations onto one service collection.
 */
using Microsoft.WIC.Library.USBManager.Extensions;
using Microsoft.WIC.WindowsMaster.AntiVirus.Extensions;
using Microsoft.WIC.WindowsMaster.Common.Extensions;
using Microsoft.Extensions.DependencyInjection;
using System.Runtime.CompilerServices;

namespace Microsoft.WIC.USBScan.Service.Extensions
{
    public static class IocExtensions
    {
        /// <summary>
        /// Registration runs common, then antivirus, then USB manager, with each call's returned
        /// collection passed to the next.
        /// </summary>
        public static IServiceCollection AddUSBScanService(this IServiceCollection serviceCollection) => serviceCollection.AddCommonService().AddAntiVirusService().AddUSBManagerService();
    }
}
