using System.Collections.Generic;
using System.Net;
using BingMaps;
using Postbook.BingMaps;
using Xunit;

namespace Postbook.Tests
{
    /// <summary>
    /// WindowAddress: "Prüfen" (btnCheckLocation_Click) and "Karte anzeigen" (btnShowInMap_Click) through BingMapsHelper,
    /// answered by the stand-in of the Bing Maps Locations service (stubs/BingMaps) at the address in the resources.
    /// </summary>
    public class BingMapsTests
    {
        [Fact]
        public void CheckLocationTidiesTheAddressAndFindsNothingWithoutCity()
        {
            HttpListener service = LocationService.Start();
            try
            {
                BingMapsInfo info = BingMapsHelper.GetBingMapsInfoByAddress(" Hauptstraße  1 ", "10115", "Berlin ");
                Assert.Equal(new[] { "Hauptstraße 1", "10115", "Berlin", "Hauptstraße 1, 10115 Berlin" },
                             new[] { info.AddressLine, info.PostalCode, info.Locality, info.FormattedAddress });
                Assert.Throws<KeyNotFoundException>(() => BingMapsHelper.GetBingMapsInfoByAddress("Hauptstraße 1", "10115", ""));
            }
            finally { service.Close(); }
        }
    }
}
