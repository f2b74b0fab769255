/*
 * Talks to the iiko server over HTTP through one shared HttpClient, blocking on each call with
 * .Result. Each of the three request methods first authorizes and gets a key, which is kept in
 * _authorizationKey and set as a cookie, then makes its request and logs out with that key.
 * Account entities come back as JSON, while production documents go up as XML and the validation
 * result and store report are read back as XML. Authorize and Logout log their own failures, so a
 * failed login does not stop the request that follows.
 */
using LormeDor.Front.Plugin.Kitchen.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Xml.Serialization;
using Configuration = LormeDor.Front.Plugin.Kitchen.Properties.Configuration;
using PluginContext = Resto.Front.Api.PluginContext;

namespace LormeDor.Front.Plugin.Kitchen
{
    public class IikoApiClient
    {
        /// <summary>
        /// Created lazily on the first read of Instance. The setter can replace it, and every later
        /// call then uses the replacement.
        /// </summary>
        private static IikoApiClient _instance;
        private readonly HttpClient _client;
        /// <summary>
        /// Kept so SetCookie can add the session key to its CookieContainer, which the client sends
        /// with later requests to the same host.
        /// </summary>
        private readonly HttpClientHandler _clientHandler;
        /// <summary>
        /// Holds the session key from the last successful Authorize. A failed login leaves the
        /// previous value in place, which is null before any login.
        /// </summary>
        private string _authorizationKey;

        private IikoApiClient()
        {
            _clientHandler = new HttpClientHandler();            
            _client = new HttpClient(_clientHandler)
            {
                BaseAddress = new Uri(Configuration.Default.IikoAddresServer)
            };
            
        }

        public static IikoApiClient Instance
        {
            get => _instance ?? (_instance = new IikoApiClient());
            set => _instance = value;
        }
        
        private void Authorize()
        {
            try
            {
                // Login and password are sent as query parameters, and the log line below masks
                // only the password.
                var responseMessage = _client.GetAsync("resto/api/auth?login=" + Configuration.Default.IikoLogin + "&pass=" + Configuration.Default.IikoPassword).Result;
                PluginContext.Log.Info($"Authorize {_client.BaseAddress}resto/api/auth?login={Configuration.Default.IikoLogin}&pass=***");
                var content = responseMessage.Content.ReadAsStringAsync().Result;
                if (!responseMessage.IsSuccessStatusCode)
                    
                {
                    // On failure the response body is also shown to the front user as an error
                    // message. The exception thrown next is logged and swallowed by the catch
                    // below.
                    PluginContext.Operations.AddErrorMessage(content??"", "Kitchen");
                        throw new IikoApiClientException(
                        $"Unable to authorize\nResposeCode: '{responseMessage.StatusCode}'; Reason: {responseMessage.ReasonPhrase}; Content: {content}.");
                }

                _authorizationKey = content;
                PluginContext.Log.Info("Authorize token " + _authorizationKey );

                // Besides being passed in the query strings of Logout and GetStoreReport, the key
                // is also set as a cookie.
                SetCookie();
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error($"{ex}");
            }

        }

        private void Logout()
        {
            try
            {
                // Uses whatever key is current. After a failed first Authorize the key is null,
                // and concatenation sends "key=" with nothing after it.
                var responseMessage = _client.GetAsync("resto/api/logout?key=" + _authorizationKey).Result;
                PluginContext.Log.Info($"Logout {_client.BaseAddress}resto/api/logout?key={_authorizationKey}");
                PluginContext.Log.Info("Logout with token " + _authorizationKey);

                if (!responseMessage.IsSuccessStatusCode)
                    throw new IikoApiClientException(
                        $"Unable to logout\nResposeCode: '{responseMessage.StatusCode}'; Reason: {responseMessage.ReasonPhrase}.");
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error($"{ex}");
            }
        }

        public List<AccountEntity> GetAccountEntities()
        {
            PluginContext.Log.Info("Getting account entities");

            Authorize();
            var responseMessage = _client.GetAsync($"resto/api/v2/entities/list?rootType=Account").Result;
            var content = responseMessage.Content.ReadAsStringAsync().Result;

            PluginContext.Log.Info(content ?? "");

            Logout();

            // Deserialization runs before the status check. On a failed response the exception
            // therefore comes either from Json.NET on a non-list body or as
            // IikoApiClientException, and either way it reaches the caller.
            var accountEntities = Newtonsoft.Json.JsonConvert.DeserializeObject<List<AccountEntity>>(content);
            if (!responseMessage.IsSuccessStatusCode) 
                
            {

                throw new IikoApiClientException(
                    $"Unable to get account entities\nResposeCode: '{responseMessage.StatusCode}'; Reason: {responseMessage.ReasonPhrase}; Content: {content}.");
            }

            return accountEntities;
        }

        public DocumentValidationResult ProductionDocument(ProductionDocumentModel document)
        {
            PluginContext.Log.Info("Sending ProductionDocument");
            // Serializing through Utf8StringWriter makes the XML declaration say utf-8, matching
            // the UTF-8 encoding given to StringContent. A plain StringWriter would declare
            // utf-16.
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(ProductionDocumentModel));
            string xml;
            using (var sww = new Utf8StringWriter())
            {
                xmlSerializer.Serialize(sww, document);
                xml = sww.ToString();
            }            

            var content = new StringContent(xml, Encoding.UTF8, "application/xml");
            Authorize();
            try
            {var responseMessage = _client.PostAsync("resto/api/documents/import/productionDocument", content).Result;
                
                PluginContext.Log.Info($"Logout {_client.BaseAddress}resto/api/documents/import/productionDocument");
                PluginContext.Log.Info("ProductionDocument requestBody " + xml);
                

                if (!responseMessage.IsSuccessStatusCode)

                {
                    throw new IikoApiClientException($"Unable ProductionDocument: '{responseMessage.StatusCode}'; Reason: {responseMessage.ReasonPhrase}.");
                }

                Stream stream = responseMessage.Content.ReadAsStreamAsync().Result;
                XmlSerializer serializer = new XmlSerializer(typeof(DocumentValidationResult));
                // The validation result is parsed straight from the response stream. Any failure
                // in sending or parsing lands in the catch, which logs out and returns null.
                var status = (DocumentValidationResult)serializer.Deserialize(stream);
                Logout();
                return status;

            }
            catch (Exception ex)
            {
                PluginContext.Log.Error($"{ex}");
                Logout();
                return null;
            }
        }

        public StoreReportItemDtoes GetStoreReport()
        {
            PluginContext.Log.Info("Getting account entities");
            XmlSerializer serializer = new XmlSerializer(typeof(StoreReportItemDtoes));

            Authorize();
            try
            {
                // Asks for PRODUCTION_DOCUMENT operations from yesterday through today in local
                // time, with both days in dd.MM.yyyy form. The key is passed in the query as well
                // as by cookie.
                var responseMessage = _client.GetAsync(
                    "resto/api/reports/storeOperations?key="+_authorizationKey + "&dateFrom=" +
                    DateTime.Now.AddDays(-1).ToString("dd.MM.yyyy") + "&dateTo=" + DateTime.Now.ToString("dd.MM.yyyy") + "&documentType=PRODUCTION_DOCUMENT").Result;

                // No connection or a non-success status ends in the catch below: logged, logged out,
                // and null, which callers treat as no connection to the server.
                if (!responseMessage.IsSuccessStatusCode)

                {
                    throw new IikoApiClientException(
                        $"Unable GetStoreReport: '{responseMessage.StatusCode}'; Reason: {responseMessage.ReasonPhrase};");
                }
                var content = responseMessage.Content.ReadAsStringAsync().Result;
                PluginContext.Log.Info(content ?? "");

                Logout();

                // GetAsync buffered the body by default, so after the string read above the stream
                // still yields the whole report for the XML serializer.
                Stream reader = responseMessage.Content.ReadAsStreamAsync().Result;
                return (StoreReportItemDtoes) serializer.Deserialize(reader);
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error($"{ex}");
                Logout();
                return null;
            }
        }
        private void SetCookie()
        {
            // Domain is the base address host. Secure means the handler sends this cookie only
            // over HTTPS, so with an http base address the cookie is not sent.
            var cookie = new Cookie("key", _authorizationKey)
            {
                Domain = _client.BaseAddress.Host,
                Secure = true
            };
            _clientHandler.CookieContainer.Add(cookie);
        }

        /// <summary>
        /// StringWriter reports UTF-16 by default. Overriding Encoding changes only what
        /// XmlSerializer writes in the declaration, and the produced text is still a .NET string.
        /// </summary>
        private sealed class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding => Encoding.UTF8;
        }
    }

    public class IikoApiClientException : Exception
    {
        public IikoApiClientException()
        { }

        public IikoApiClientException(string message) : base(message)
        { }

        public IikoApiClientException(string message, Exception innerException) : base(message, innerException)
        { }

        /// <summary>
        /// Takes the message from ex and keeps ex as the inner exception.
        /// </summary>
        public IikoApiClientException(Exception ex) : base(ex.Message, ex)
        { }
    }
}
