/*
 * Holds a location as optional latitude and longitude plus four address strings; it has only
 * settable properties and no logic.
 */
using System;

namespace Postbook.BingMaps
{
    public class BingMapsInfo
    {
        public Nullable<double> Latitude { get; set; }

        public Nullable<double> Longitude { get; set; }

        public string AddressLine { get; set; }

        public string FormattedAddress { get; set; }

        public string Locality { get; set; }

        public string PostalCode { get; set; }
    }
}
