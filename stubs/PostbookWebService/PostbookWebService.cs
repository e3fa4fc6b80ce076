// Stand-in for the maker's Postbook web service (Postbook.asmx, namespace http://tempuri.org/), which is also its
// licence server. It answers the two SOAP 1.1 calls of src/webServices/Postbook.cs: GetLatestVersion (Help >
// "Nach Aktualisierungen suchen") gives the version it was started with, and RequestLicenseKey6 refuses every
// licence request (always false; no key is made anywhere). Anything else gets a SOAP fault.
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security;
using System.Text;
using System.Threading;

namespace PostbookWebService
{
    public static class WebService
    {
        public const string DefaultPrefix = "http://localhost:8731/Postbook/";

        private const string Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string Tempuri = "http://tempuri.org/";

        public static void Main(string[] args)
        {
            string version = args.Length > 0 ? args[0] : VersionBesideMe();
            HttpListener listener = Start(version);
            Console.WriteLine("Postbook web service stand-in at " + DefaultPrefix + " (latest version " + version + "); Enter ends it.");
            if (Console.ReadLine() == null) Thread.Sleep(Timeout.Infinite);
            listener.Close();
        }

        // the version of the Postbook.exe beside this program, else 6.0.0
        private static string VersionBesideMe()
        {
            string postbook = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Postbook.exe");
            return File.Exists(postbook) ? AssemblyName.GetAssemblyName(postbook).Version.ToString() : "6.0.0";
        }

        /// <summary>Starts serving at the prefix (default http://localhost:8731/Postbook/); Close the listener to end.</summary>
        public static HttpListener Start(string version, string prefix = DefaultPrefix)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() => Serve(listener, version)) { IsBackground = true }.Start();
            return listener;
        }

        private static void Serve(HttpListener listener, string version)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; } // closed

                try { Answer(context, version); }
                catch (Exception exc) { Console.Error.WriteLine(exc); }
                finally { context.Response.Close(); }
            }
        }

        private static void Answer(HttpListenerContext context, string version)
        {
            // the operation: the SOAPAction header the client sends ("http://tempuri.org/GetLatestVersion", quoted)
            string operation = (context.Request.Headers["SOAPAction"] ?? string.Empty).Trim().Trim('"');
            operation = operation.Substring(operation.LastIndexOf('/') + 1);

            string content;
            if (operation == "GetLatestVersion")
                content = Result(operation, SecurityElement.Escape(version));
            else if (operation == "RequestLicenseKey6")
                content = Result(operation, "false");
            else
            {
                context.Response.StatusCode = 500;
                content = "<soap:Fault><faultcode>soap:Client</faultcode><faultstring>Unknown operation: "
                    + SecurityElement.Escape(operation) + "</faultstring></soap:Fault>";
            }

            byte[] response = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"" + Soap
                + "\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><soap:Body>"
                + content + "</soap:Body></soap:Envelope>");
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = response.Length;
            context.Response.OutputStream.Write(response, 0, response.Length);
        }

        private static string Result(string operation, string value)
        {
            return "<" + operation + "Response xmlns=\"" + Tempuri + "\"><" + operation + "Result>" + value + "</" + operation + "Result></" + operation + "Response>";
        }
    }
}
