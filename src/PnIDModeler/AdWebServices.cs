/*
 * Supplies bearer-token authorization for web calls and factory methods that build the request
 * objects. GetAccessToken keeps the token in a static field and gets it from the host's
 * AdWebServicesBase singleton. Both CreateSignedClient and CreateSignature pass true, so each call
 * fetches a fresh token and overwrites the cache. CreateSignature returns an empty string when
 * fetching fails, instead of throwing. The request factories only construct request objects and
 * send nothing.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using PnIDModeler.Web;

namespace PnIDModeler
{
    public static class AdWebServices
    {
        /// <summary>
        /// Cached token shared by every caller in the process; it stays empty until GetAccessToken
        /// first runs.
        /// </summary>
        private static string _AccessToken = string.Empty;

        /// <summary>
        /// Returns a new HttpClient that the caller owns and must dispose; its default
        /// Authorization header is "Bearer" plus a freshly fetched token.
        /// </summary>
        public static HttpClient CreateSignedClient(string url, string accepts = null)
        {
            var client = new HttpClient();
            var authstring = GetAccessToken(true);
            client.DefaultRequestHeaders.Authorization
                = new AuthenticationHeaderValue("Bearer", authstring);
            // The Accept list is cleared and replaced only when a media type is given; otherwise
            // the client's default is left as is.
            if (!string.IsNullOrEmpty(accepts))
            {
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(accepts));
            }

            return client;
        }

        /// <summary>
        /// This attribute lets the empty catch below also swallow corrupted-state exceptions, such
        /// as access violations, raised while fetching the token.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public static string CreateSignature(string url, System.Collections.Specialized.NameValueCollection form = null)
        {
            string signature = "";
            try
            {
                var authstring = GetAccessToken(true);
                // The result has the form "Bearer <token>"; OAuth1HttpClientHandler splits it at
                // the first space into scheme and parameter.
                signature = string.Format("Bearer {0}", authstring);
            }
            catch { }
            return signature;
        }

        public static Server AuthenticationServer
        {
            get
            {
                return Autodesk.Revit.AdWebServicesBase.GetInstance().IsUsingStagingServer() ? Server.StagingServer : Server.ProductionServer;
            }
        }

        /// <summary>
        /// Fetch (if needed) the Authentication token for the given Autodesk account
        /// </summary>
        public static string GetAccessToken(bool bRefresh)
        {
            // With bRefresh false, the cached token is reused and the host is asked again only
            // while the cache is empty.
            if (bRefresh || string.IsNullOrEmpty(_AccessToken))
            {
                _AccessToken = Autodesk.Revit.AdWebServicesBase.GetInstance().GetOAuth2AccessToken();
            }
            return _AccessToken;
        }

        #region Web requests

        public static GetProjectsListRequest CreateGetProjectsListRequest()
        {
            return new GetProjectsListRequest();
        }

        public static GetProjectInfoRequest CreateGetProjectInfoRequest(string prjId)
        {
            return new GetProjectInfoRequest(prjId);
        }

        public static GetDocumentInfoRequest CreateGetDocumentInfoRequest(string prjId, string cloudMasterId)
        {
            return new GetDocumentInfoRequest(prjId, cloudMasterId);
        }

        public static GetDrawingsListRequest CreateGetDrawingsListRequest(string prjId, string prjNamespace)
        {
            return new GetDrawingsListRequest(prjId, prjNamespace);
        }

        public static GetTablesListRequest CreateGetTablesListRequest(string prjId)
        {
            return new GetTablesListRequest(prjId);
        }

        public static GetPipeLineGroupsRequest CreateGetPipeLineGroupsRequest(string prjId, string drawingId)
        {
            return new GetPipeLineGroupsRequest(prjId, drawingId);
        }

        public static GetExpandedPipeLineGroupRequest CreateGetExpandedPipeLineGroupRequest(string prjId, string drawingId, string lineGroupId)
        {
            return new GetExpandedPipeLineGroupRequest(prjId, drawingId, lineGroupId);
        }

        public static GetServicesListRequest CreateGetServicesListRequest(string prjId)
        {
            return new GetServicesListRequest(prjId);
        }

        public static GetProjectItemInfoRequest CreateGetProjectItemInfoRequest(string prjId, string itemType, string itemName)
        {
            return new GetProjectItemInfoRequest(prjId, itemType, itemName);
        }

        /// <summary>
        /// Unlike the other factories, this one sets its inputs through an object initializer
        /// rather than constructor arguments.
        /// </summary>
        public static CheckOutProjectItemsRequest CreateCheckOutProjectItemsRequest(string projectId, Autodesk.ProcessPower.P360.Data.SyncMetadata syncInfo)
        {
            return new CheckOutProjectItemsRequest()
            {
                ProjectId = projectId,
                SyncInfo = syncInfo,
            };
        }
        #endregion Web requests
    }
}
