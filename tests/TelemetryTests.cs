/*
 * Checks that the TrackEvent overload taking a flat string array sends one EventTelemetry. Each
 * even-indexed entry becomes a property key and the entry after it becomes that key's value. The
 * test captures the output through an in-memory channel rather than a network.
 */
using System.Collections.Generic;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.WIC.WindowsMaster.Common.Extensions;
using Xunit;

namespace USBScan.Tests
{
    public class TelemetryTests
    {
        /// <summary>
        /// Keeps what is sent instead of sending it.
        /// </summary>
        private class Channel : ITelemetryChannel
        {
            /// <summary>
            /// Send appends here, and Flush does nothing, so the test reads back exactly the items
            /// the client produced.
            /// </summary>
            public List<ITelemetry> Sent { get; } = new List<ITelemetry>();
            public bool? DeveloperMode { get; set; }
            public string EndpointAddress { get; set; }
            public void Send(ITelemetry item) => Sent.Add(item);
            public void Flush() { }
            public void Dispose() { }
        }

        [Fact]
        public void TrackEventTurnsTheFlatArrayIntoKeysAndValues()
        {
            var channel = new Channel();
            // Routing the configuration's channel to the recorder is what lets the assertions see
            // the event.
            var configuration = new TelemetryConfiguration
            {
                ConnectionString = "InstrumentationKey=00000000-0000-0000-0000-000000000000",
                TelemetryChannel = channel
            };
            // With { "check_click", "2", "show_view_time", "now" }, pairs (0,1) and (2,3) give
            // check_click=2 and show_view_time=now.
            new TelemetryClient(configuration).TrackEvent("Scanning", new[] { "check_click", "2", "show_view_time", "now" });
            // Assert.Single fails unless exactly one item was sent, and IsType fails unless it is
            // an EventTelemetry.
            var sent = Assert.IsType<EventTelemetry>(Assert.Single(channel.Sent));
            Assert.Equal("Scanning", sent.Name);
            Assert.Equal("2", sent.Properties["check_click"]);
            Assert.Equal("now", sent.Properties["show_view_time"]);
        }
    }
}
