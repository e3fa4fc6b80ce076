// Stand-in for the Bing Maps Locations service (REST, GET /REST/v1/Locations), which the address window's buttons
// "Prüfen" and "Karte anzeigen" reach through src/BingMaps/BingMapsHelper.cs. A geocoder needs map data that
// no package here serves, so this one has none: it hands back the address it was sent (locality, postalCode,
// addressLine), trimmed and with runs of spaces made one, at one fixed point for every address, 51.1657 N 10.4515 E
// (the middle of Germany). With street, postal code or city empty it finds nothing (an empty resources list). It
// ignores the key; no key is made.
using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;

namespace BingMaps
{
    public static class LocationService
    {
        public const string DefaultPrefix = "http://localhost:8732/";

        private static readonly double[] fixedPoint = { 51.1657, 10.4515 };

        public static void Main(string[] args)
        {
            HttpListener listener = Start();
            Console.WriteLine("Bing Maps Locations stand-in at " + DefaultPrefix + "REST/v1/Locations; Enter ends it.");
            if (Console.ReadLine() == null) Thread.Sleep(Timeout.Infinite);
            listener.Close();
        }

        /// <summary>Starts serving at the prefix (default http://localhost:8732/); Close the listener to end.</summary>
        public static HttpListener Start(string prefix = DefaultPrefix)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() => Serve(listener)) { IsBackground = true }.Start();
            return listener;
        }

        private static void Serve(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; } // closed

                try { Answer(context); }
                catch (Exception exc) { Console.Error.WriteLine(exc); }
                finally { context.Response.Close(); }
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            if (context.Request.HttpMethod != "GET" || !string.Equals(context.Request.Url.AbsolutePath.TrimEnd('/'), "/REST/v1/Locations", StringComparison.OrdinalIgnoreCase))
            {
                context.Response.StatusCode = 404;
                return;
            }

            NameValueCollection query = HttpUtility.ParseQueryString(context.Request.Url.Query);
            string addressLine = Tidy(query["addressLine"]), postalCode = Tidy(query["postalCode"]), locality = Tidy(query["locality"]);

            object[] resources = addressLine == string.Empty || postalCode == string.Empty || locality == string.Empty
                ? new object[0]
                : new object[]
                {
                    new
                    {
                        address = new { addressLine, postalCode, locality, formattedAddress = addressLine + ", " + postalCode + " " + locality },
                        point = new { coordinates = fixedPoint }
                    }
                };

            // Only resourceSets is sent. Bing Maps also sends statusCode, authenticationResultCode
            // and other top-level fields, and each of its resources carries more, such as name and
            // confidence.
            byte[] response = Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(new { resourceSets = new[] { new { resources } } }));
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = response.Length;
            context.Response.OutputStream.Write(response, 0, response.Length);
        }

        // trimmed at either end, runs of spaces made one
        private static string Tidy(string value)
        {
            return Regex.Replace((value ?? string.Empty).Trim(), " {2,}", " ");
        }
    }
}
