/*
 * On the fixture's freshly scripted database, checks that revision 6.0.0 is reported, that
 * first-run setup is requested, and that neither the ini's licence key nor a fixed 40-character
 * key is valid for the stored licence level.
 */
using Postbook.Configuration;
using Xunit;

namespace Postbook.Tests
{
    [Collection("Postbook")]
    public class StartTests
    {
        [Fact]
        public void ShippedDatabaseAsksForFirstRunSetupAndHasNoLicence()
        {
            Assert.Equal("6.0.0", ApplicationInfo.DatabaseRevision);
            Assert.True(ApplicationInfo.FirstRunSetupRequired);
            Assert.False(Common.IsValidLicense(ApplicationInfo.LicenseLevel, LocalConfiguration.LicenseKey));
            Assert.False(Common.IsValidLicense(ApplicationInfo.LicenseLevel, "0123456789ABCDEF0123456789ABCDEF01234567"));
        }
    }
}
