/*
 * Wraps one process-wide TelemetryClient behind static methods. Init builds the client, tags its
 * context and publishes it through Insights. Every tracking and setter method checks Insights
 * first and returns silently while it is null, so calls made before Init or after Flush are
 * dropped rather than failing. Flush sends buffered telemetry, clears the client and blocks for a
 * second, so it belongs at shutdown.
 */
namespace Fenberia.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using Microsoft.ApplicationInsights;
    using Microsoft.ApplicationInsights.DataContracts;

    public class AppInsights
    {
        public static TelemetryClient Insights { get; private set; }

        public static void Init(
            string instrumentationKey, string appVersion, string userAgent = null)
        {
            var client = new TelemetryClient { InstrumentationKey = instrumentationKey };

            // Extract OS version for insights
            var osVersion = Environment.OSVersion.ToString();
            var osArchitecture = Environment.Is64BitOperatingSystem ? "x64" : "x86";
            var osString = osVersion + " " + osArchitecture;
            // One fresh GUID per Init serves as both user id and session id, so each run is
            // reported as a new anonymous user with its own session.
            var sessionGuid = Guid.NewGuid().ToString();

            // set tags
            client.Context.User.Id = sessionGuid;
            client.Context.Component.Version = appVersion;
            client.Context.User.UserAgent = userAgent;
            client.Context.Session.Id = sessionGuid;
            client.Context.Device.OperatingSystem = osString;

            Insights = client;
        }

        public static void TrackPageView(string pageViewName)
        {
            if (Insights == null)
            {
                return;
            }

            Insights.TrackPageView(pageViewName);
        }

        public static void TrackPageView(
            string pageViewName,
            IEnumerable<KeyValuePair<string, string>> values)
        {
            if (Insights == null)
            {
                return;
            }

            var pageView = new PageViewTelemetry { Name = pageViewName };

            // values must not be null, since foreach over null throws; a key repeated in values
            // makes Properties.Add throw.
            foreach (var kv in values)
            {
                pageView.Properties.Add(kv);
            }

            Insights.TrackPageView(pageView);
        }

        public static void TrackEvent(string eventName)
        {
            if (Insights == null)
            {
                return;
            }

            Insights.TrackEvent(eventName);
        }

        public static void TrackException(Exception ex, IDictionary<string, string> properties = null)
        {
            if (Insights == null)
            {
                return;
            }

            Insights.TrackException(ex, properties);
        }

        public static void SetCustomProperty(string name, string value)
        {
            if (Insights == null)
            {
                return;
            }

            // An empty name or a null value is ignored rather than stored; an empty-string value
            // is still kept.
            if (string.IsNullOrEmpty(name) || value == null)
            {
                return;
            }

            // Add or overwrite: setting the same name twice keeps only the last value.
            if (!Insights.Context.Properties.ContainsKey(name))
            {
                Insights.Context.Properties.Add(name, value);
            }
            else
            {
                Insights.Context.Properties[name] = value;
            }
        }

        public static void SetAuthenticatedId(string id)
        {
            if (Insights == null)
            {
                return;
            }

            Insights.Context.User.AuthenticatedUserId = id;
        }

        public static void Flush()
        {
            if (Insights == null)
            {
                return;
            }

            Insights.Flush();
            // Clearing the reference turns every later call into a no-op until Init runs again.
            Insights = null;

            // Allow some time for the API calls to complete if the client immediately shuts down the app 
            Thread.Sleep(1000);
        }
    }
}
