using System;
using System.Diagnostics;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.WIC.CommonLibs.Interfaces;
using Microsoft.WIC.CommonLibs.Schema;

namespace Microsoft.WIC.CommonLibs.AutoUpdate
{
    /// <summary>
    /// Checks for an update as soon as it is created: when the feed at the client's Source offers
    /// a newer version, it asks through the client and, on yes, opens the download.
    /// </summary>
    public class AutoUpdateService
    {
        private readonly IUpdateClient _updateClient;
        private readonly ILogger<AutoUpdateService> _logger;

        public AutoUpdateService(IUpdateClient updateClient, ILogger<AutoUpdateService> logger)
        {
            _updateClient = updateClient;
            _logger = logger;
            UpdateCheck = CheckUpdateAsync();
        }

        /// <summary>
        /// The check started by the constructor. It never fails: a failure is logged.
        /// </summary>
        public Task UpdateCheck { get; }

        private async Task CheckUpdateAsync()
        {
            try
            {
                using var httpClient = new HttpClient();
                var feed = JsonSerializer.Deserialize<UpdateFeed>(await httpClient.GetStringAsync(_updateClient.Source));
                if (Version.Parse(feed.Version) <= Version.Parse(_updateClient.AppVersion))
                {
                    _logger.LogInformation("{AppName} {AppVersion} is up to date", _updateClient.AppName, _updateClient.AppVersion);
                    return;
                }
                if (await _updateClient.ConfirmUpdate(feed.Title, feed.Description))
                {
                    Process.Start(new ProcessStartInfo(feed.Url) { UseShellExecute = true })?.Dispose();
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Update check at {Source} failed", _updateClient.Source);
            }
        }
    }
}
