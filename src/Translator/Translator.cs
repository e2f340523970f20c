/*
 * Calls the translator web service over SOAP. Each synchronous method packs its arguments into an
 * object array in the order of its own parameters and passes it to Invoke with the operation's
 * name. It then casts the first element of the reply, which holds the return value.
 * BeginTranslateArray and EndTranslateArray split TranslateArray into a start and a finish, and
 * both use the message shape that TranslateArray's attribute declares. The endpoint and encoding
 * are base-class state shared by every call, and no constructor here sets Url, so it has to be set
 * before the first call.
 */
namespace lanteNex.Translator
{
    /// <summary>
    /// Client of the translator web service (document/literal SOAP), in the form a web reference
    /// generates. Url, RequestEncoding, Abort and Dispose come from SoapHttpClientProtocol; the
    /// synchronous TranslateArray names the operation that BeginTranslateArray invokes.
    /// </summary>
    [System.Web.Services.WebServiceBindingAttribute(Name = "TranslatorSoap", Namespace = "http://translator-service.example/v5/")]
    public class Translator : System.Web.Services.Protocols.SoapHttpClientProtocol
    {
        /// <summary>
        /// The first string is the request's SOAPAction header. Literal with Wrapped puts the
        /// arguments inside one element named after the operation in RequestNamespace, and the
        /// reply is read the same way.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://translator-service.example/v5/Services", RequestNamespace = "http://translator-service.example/v5/", ResponseNamespace = "http://translator-service.example/v5/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] Services()
        {
            // Services takes no arguments, so an empty array is sent. The first element of the
            // reply is the returned string array.
            object[] results = this.Invoke("Services", new object[0]);
            return ((string[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://translator-service.example/v5/LanguagesForTranslateLocale", RequestNamespace = "http://translator-service.example/v5/", ResponseNamespace = "http://translator-service.example/v5/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] LanguagesForTranslateLocale(string service)
        {
            // The arguments must follow the order of this method's parameters, because Invoke
            // matches them by position when it writes the message.
            object[] results = this.Invoke("LanguagesForTranslateLocale", new object[] {
                        service});
            return ((string[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://translator-service.example/v5/LanguagesForTranslateName", RequestNamespace = "http://translator-service.example/v5/", ResponseNamespace = "http://translator-service.example/v5/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] LanguagesForTranslateName(string service, string locale, string[] languages)
        {
            object[] results = this.Invoke("LanguagesForTranslateName", new object[] {
                        service,
                        locale,
                        languages});
            return ((string[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://translator-service.example/v5/Speak", RequestNamespace = "http://translator-service.example/v5/", ResponseNamespace = "http://translator-service.example/v5/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Speak(string service, string text, string lang)
        {
            object[] results = this.Invoke("Speak", new object[] {
                        service,
                        text,
                        lang});
            return ((string)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://translator-service.example/v5/TranslateArray", RequestNamespace = "http://translator-service.example/v5/", ResponseNamespace = "http://translator-service.example/v5/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] TranslateArray(string service, string[] texts, string from, string to)
        {
            object[] results = this.Invoke("TranslateArray", new object[] {
                        service,
                        texts,
                        from,
                        to});
            return ((string[])(results[0]));
        }

        /// <summary>
        /// Starts TranslateArray without waiting. callback runs once the reply has arrived, and
        /// asyncState comes back as the AsyncState of the returned IAsyncResult.
        /// </summary>
        public System.IAsyncResult BeginTranslateArray(string service, string[] texts, string from, string to, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("TranslateArray", new object[] {
                        service,
                        texts,
                        from,
                        to}, callback, asyncState);
        }

        /// <summary>
        /// EndInvoke waits if the call has not finished and rethrows any failure of the call. It
        /// must be given the IAsyncResult that BeginTranslateArray returned.
        /// </summary>
        public string[] EndTranslateArray(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((string[])(results[0]));
        }
    }
}
