/*
 * Provides a SOAP client for the update and license web service. The constructor takes the
 * endpoint from the appSettings key and uses a built-in address when that key is absent. Each call
 * method passes its arguments to Invoke under the operation name and casts the first element of
 * the returned array. The CompletedEventArgs classes hold such a result array for asynchronous
 * completion, and their Result property first rethrows any failure or cancellation.
 */
namespace Postbook.webServices {
    using System;
    using System.ComponentModel;
    using System.Configuration;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    
    
    /// <summary>
    /// Client des Postbuch-Webdienstes (Aktualisierungen und Lizenzschlüssel).
    /// Die Adresse steht in der Anwendungskonfiguration (appSettings "PostbookWebServiceUrl").
    /// </summary>
    [WebServiceBinding(Name="PostbookSoap", Namespace="http://tempuri.org/")]
    public partial class Postbook : SoapHttpClientProtocol {
        
        public Postbook() {
            // The ?? applies only when the key is missing; an empty setting is kept as the URL.
            this.Url = ConfigurationManager.AppSettings["PostbookWebServiceUrl"] ?? "http://localhost:8731/Postbook/Postbook.asmx";
        }
        
        [SoapDocumentMethod("http://tempuri.org/GetLatestVersion")]
        public string GetLatestVersion() {
            // Invoke blocks until the reply arrives and throws on a SOAP fault or a network error.
            object[] results = this.Invoke("GetLatestVersion", new object[0]);
            return ((string)(results[0]));
        }
        
        [SoapDocumentMethod("http://tempuri.org/RequestLicenseKey6")]
        public bool RequestLicenseKey6(string productVersion, short licenseLevel, string machineName, string clientTitle, string customerName, string contactPerson, string phone, string email, string invoiceNumber) {
            // The array must follow the method's parameter order, since Invoke serializes the
            // values in that order for the named operation.
            object[] results = this.Invoke("RequestLicenseKey6", new object[] {
                        productVersion,
                        licenseLevel,
                        machineName,
                        clientTitle,
                        customerName,
                        contactPerson,
                        phone,
                        email,
                        invoiceNumber});
            // The first element is the operation's return value; the cast throws if the reply
            // carries no boolean there.
            return ((bool)(results[0]));
        }
    }
    
    public partial class GetLatestVersionCompletedEventArgs : AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetLatestVersionCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public string Result {
            get {
                // Throws if the call failed or was cancelled, so the result array is read only
                // after a successful completion.
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    public partial class SayHelloWorldCompletedEventArgs : AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal SayHelloWorldCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    public partial class RequestLicenseKeyCompletedEventArgs : AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal RequestLicenseKeyCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }
    
    public partial class RequestLicenseKey6CompletedEventArgs : AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal RequestLicenseKey6CompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }
}
