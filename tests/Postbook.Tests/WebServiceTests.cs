/*
 * Runs the web-service client against a local HTTP listener that answers with a chosen latest
 * version. WithWebService starts the listener for a single client call and closes it even when the
 * call throws. The update check compares the program assembly's version with the reported one, and
 * the licence request is expected to be refused.
 */
using System;
using System.Net;
using PostbookWebService;
using Xunit;

namespace Postbook.Tests
{
    /// <summary>
    /// The jobs that call the Postbook web service (src/webServices), answered by its stand-in (stubs/PostbookWebService)
    /// at the client's default address.
    /// </summary>
    public class WebServiceTests
    {
        private static readonly Version programVersion = typeof(Common).Assembly.GetName().Version;

        private static T WithWebService<T>(string latestVersion, Func<webServices.Postbook, T> call)
        {
            HttpListener service = WebService.Start(latestVersion);
            try
            {
                // The client is disposed when the using block ends, before the finally block
                // closes the listener.
                using (webServices.Postbook ws = new webServices.Postbook()) return call(ws);
            }
            finally { service.Close(); }
        }

        // WindowMailList: mnuHelpLookForUpdates_Executed
        private static bool LookForUpdatesFindsNewVersion(string latestVersion)
        {
            return WithWebService(latestVersion, ws => programVersion < new Version(ws.GetLatestVersion()));
        }

        [Fact]
        public void LookForUpdatesReportsOnlyANewerVersion()
        {
            // Pinning the assembly version keeps the two cases below as exactly one newer version
            // and one equal version.
            Assert.Equal(new Version(6, 0, 0, 0), programVersion);
            Assert.True(LookForUpdatesFindsNewVersion("6.1.0"));
            Assert.False(LookForUpdatesFindsNewVersion(programVersion.ToString()));
        }

        // WindowRequestLicenseKey: the maker's licence server refuses the request
        [Fact]
        public void LicenseKeyRequestIsRefused()
        {
            Assert.False(WithWebService(programVersion.ToString(), ws => ws.RequestLicenseKey6(
                programVersion.ToString(), 1, Environment.MachineName, "Postbuch", "Kunde GmbH", "Erika Muster", "0123 456789", "erika@example.com", "R-2024-001")));
        }
    }
}
