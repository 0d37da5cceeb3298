// Replacement for the Simple.OData.Client library: client settings, the client, feed annotations
// and the request error.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Simple.OData.Client
{
    public class ODataClientSettings
    {
        public ODataClientSettings(string baseUri, ICredentials credentials)
        {
            BaseUri = baseUri;
            Credentials = credentials;
        }

        /// <summary>Root of the OData service; resource paths are joined to it with one '/'.</summary>
        public string BaseUri { get; set; }

        public ICredentials Credentials { get; set; }

        /// <summary>Called with every request message just before it is sent.</summary>
        public Action<HttpRequestMessage> BeforeRequest { get; set; }
    }

    /// <summary>Annotations of the last feed read: the next page link, null on the last page.</summary>
    public class ODataFeedAnnotations
    {
        public Uri NextPageLink { get; set; }
    }

    /// <summary>Thrown when the service answers with a non-success status.</summary>
    public class WebRequestException : Exception
    {
        public WebRequestException(HttpStatusCode code, string reasonPhrase)
            : base(string.Format("{0} {1}", (int)code, reasonPhrase))
        {
            Code = code;
        }

        public HttpStatusCode Code { get; private set; }
    }

    public class ODataClient
    {
        private readonly HttpClient m_http;

        public ODataClient(ODataClientSettings settings)
        {
            Settings = settings;
            var handler = new HttpClientHandler();
            if (settings.Credentials != null)
                handler.Credentials = settings.Credentials;
            m_http = new HttpClient(handler);
        }

        public ODataClientSettings Settings { get; private set; }

        /// <summary>Starts a request on the entity set <paramref name="collectionName"/>.</summary>
        public BoundClient<T> For<T>(string collectionName)
        {
            return new BoundClient<T>(this, collectionName);
        }

        /// <summary>
        /// GETs <paramref name="uri"/> and parses the JSON body; a non-success status throws a
        /// <see cref="WebRequestException"/>.
        /// </summary>
        internal async Task<JToken> GetJsonAsync(Uri uri)
        {
            using (var request = new HttpRequestMessage(HttpMethod.Get, uri))
            {
                request.Headers.Accept.ParseAdd("application/json");
                Settings.BeforeRequest?.Invoke(request);
                using (var response = await m_http.SendAsync(request).ConfigureAwait(false))
                {
                    if (!response.IsSuccessStatusCode)
                        throw new WebRequestException(response.StatusCode, response.ReasonPhrase);
                    string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // Dates stay strings so that open properties hold plain JSON values.
                    using (var reader = new JsonTextReader(new StringReader(body)) { DateParseHandling = DateParseHandling.None })
                        return JToken.ReadFrom(reader);
                }
            }
        }
    }
}
