// Stand-in for Microsoft.Maps.MapControl.WPF (the Bing Maps WPF control; not served by NuGet here): a map is drawn by
// Microsoft's map service behind a sign-in key, so this Map only keeps its key, centre and zoom level and holds its
// children (e.g. a Pushpin) on an empty area.
using System.Windows.Controls;

namespace Microsoft.Maps.MapControl.WPF
{
    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public class ApplicationIdCredentialsProvider
    {
        public ApplicationIdCredentialsProvider(string applicationId) => ApplicationId = applicationId;

        public string ApplicationId { get; set; }
    }

    public class Map : Grid
    {
        public ApplicationIdCredentialsProvider CredentialsProvider { get; set; }

        public Location Center { get; set; }

        public double ZoomLevel { get; set; }
    }

    public class Pushpin : ContentControl
    {
        public Location Location { get; set; }
    }
}
