/*
 * Builds P360 API URIs and holds one shared Simple.OData.Client instance. MakeRequestUri joins
 * ProjectsService.Instance.P360APIRoot, a slash, the API path and a query string from BuildQuery.
 * Instance creates the client on first use against P360DataAPIRoot and adds a signed Authorization
 * header before every request it sends. The setter can replace the client; if it is set to null,
 * the next get builds a new one.
 */
using System.Text;
using System.Collections.Generic;
using System.Net.Http;
using System;


namespace PnIDModeler
{
    public class P360SimpleODataClient
    {
        private static string s_odata_root = "v1";

        // cache instance
        private static Simple.OData.Client.ODataClient s_client = null;

        private static string debug_DerivativesHost = "https://developer-stg.api.autodesk.com/derivativeservice/v2";

        private static string s_DerivativesHost = null;

        public static string MakeRequestUri(string api, Dictionary<string, object> pars = null)
        {
            string uri = Web.ProjectsService.Instance.P360APIRoot;
            if (!uri.EndsWith("/"))
                uri += "/";
            uri += api;
            string query = BuildQuery(pars);
            if (!string.IsNullOrEmpty(query))
                uri = string.Format("{0}?{1}", uri, query);
            return uri;
        }

        /// <summary>
        /// Pairs are joined with "&amp;" in dictionary order, and keys and values are written as
        /// given, without URL encoding; null keys are skipped.
        /// </summary>
        public static string BuildQuery(Dictionary<string, object> pars)
        {
            if (pars == null)
                return string.Empty;
            var sb = new StringBuilder(256);
            foreach (KeyValuePair<string, object> pair in pars)
            {
                if (pair.Key == null)
                    continue;

                if (sb.Length > 0)
                    sb.Append("&");
                sb.Append(string.Format("{0}={1}", pair.Key, pair.Value.ToString()));
            }
            return sb.ToString();
        }

        public static string DerivativesHostRoot
        {
            get
            {
                // When nothing has set the field, it falls back to the fixed derivatives host
                // above.
                if (s_DerivativesHost == null)
                    s_DerivativesHost = debug_DerivativesHost;
                return s_DerivativesHost;
            }
        }

        public static Simple.OData.Client.ODataClient Instance
        {
            get
            {
                if (s_client == null)
                {
                    var settings = new Simple.OData.Client.ODataClientSettings(Web.ProjectsService.Instance.P360DataAPIRoot, null);
                    // Each request is signed using only its scheme, host and path, unescaped;
                    // query strings play no part in the signature.
                    settings.BeforeRequest += (HttpRequestMessage request) =>
                    {
                        string signature = AdWebServices.CreateSignature(Uri.UnescapeDataString(request.RequestUri.GetLeftPart(UriPartial.Path)));
                        request.Headers.Add("Authorization", signature);
                    };
                    s_client = new Simple.OData.Client.ODataClient(settings);
                }

                return s_client;
            }

            set
            {
                s_client = value;
            }
        }
    }
}
