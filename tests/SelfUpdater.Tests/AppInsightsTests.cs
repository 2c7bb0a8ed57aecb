/*
 * Checks that AppInsights records custom properties only between Init and Flush. Before Init and
 * after Flush its Insights client is null and calls change nothing. While it is active, a later
 * value replaces an earlier one, but setting null keeps the previous value.
 */
using Fenberia.Helpers;
using Microsoft.ApplicationInsights.Extensibility;
using Xunit;

namespace SelfUpdater.Tests
{
    public class AppInsightsTests
    {
        [Fact]
        public void CallsCountOnlyBetweenInitAndFlush()
        {
#pragma warning disable CS0618 // the client AppInsights makes reads the active configuration
            // Disabling telemetry keeps the test from sending anything while Init creates a real
            // client.
            TelemetryConfiguration.Active.DisableTelemetry = true;
#pragma warning restore CS0618

            AppInsights.SetCustomProperty("Region", "eu");
            Assert.Null(AppInsights.Insights);

            AppInsights.Init("test-key", "1.0.0.0");
            AppInsights.SetCustomProperty("Region", "eu");
            AppInsights.SetCustomProperty("Region", "NCW");
            AppInsights.SetCustomProperty("Region", null);
#pragma warning disable CS0618
            Assert.Equal("NCW", AppInsights.Insights.Context.Properties["Region"]);
#pragma warning restore CS0618

            AppInsights.Flush();
            Assert.Null(AppInsights.Insights);
            AppInsights.TrackEvent("after flush");
            AppInsights.SetCustomProperty("Region", "eu");
            Assert.Null(AppInsights.Insights);
        }
    }
}
