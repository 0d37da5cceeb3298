/*
 * Sends SyncInfo as UTF-8 JSON in a POST to CheckOutProjectItems/{ProjectId}, using a freshly
 * signed client and blocking on the result. After EnsureSuccess, API version 1 copies the body
 * into a new temp file and wraps its path in the response. Other versions read the body as a
 * string and deserialize it into CheckOutProjectItemsInfo.
 */
using Autodesk.ProcessPower.P360.Data;
using Newtonsoft.Json;
using System.IO;
using System.Net.Http;

namespace PnIDModeler.Web
{
    public class CheckOutProjectItemsRequest : P360Request
    {
        private string api = @"CheckOutProjectItems";
        public string ProjectId { get; set; }

        public SyncMetadata SyncInfo { get; set; }

        public override P360Response GetResponseImpl()
        {
            var url = P360SimpleODataClient.MakeRequestUri(string.Format("{0}/{1}", api, ProjectId));
            P360Response res = null;
            using (var client = AdWebServices.CreateSignedClient(url))
            using (var msg = client.PostAsync(url, new StringContent(JsonConvert.SerializeObject(SyncInfo), System.Text.Encoding.UTF8, "application/json")).Result)
            {
                EnsureSuccess(msg);
                if (ProjectsService.Instance.P360APIVersion == 1)
                {
                    var stm = msg.Content.ReadAsStreamAsync().Result;
                    // The temp file belongs to the returned response, whose Dispose deletes it;
                    // callers must dispose that response.
                    var fname = Path.GetTempFileName();
                    using (var destStm = new FileStream(fname, FileMode.Create))
                        stm.CopyTo(destStm);
                    res = new CheckOutProjectItemsResponse(fname);
                    return res;
                }
                string result = null;
                // The body is read inside Task.Run and the caller blocks on Wait, so the method
                // stays synchronous.
                System.Threading.Tasks.Task.Run(async () =>
                {
                    result = await msg.Content.ReadAsStringAsync();
                }).Wait();
                res = new CheckOutProjectItemsResponse(P360Request.GetObjectFromString<CheckOutProjectItemsInfo>(result));
            }

            return res;
        }
    }
}
