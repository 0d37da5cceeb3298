/*
 * Looks up a single document through the shared OData client at
 * Projects(ProjectId)/Documents(DocCloudMasterId). It blocks until FindEntryAsync completes and
 * wraps the entity in a GetDocumentInfoResponse.
 */
using Autodesk.ProcessPower.P360.Data;
using Newtonsoft.Json;
using System.Net.Http;

using Simple.OData.Client;

namespace PnIDModeler.Web
{
    public class GetDocumentInfoRequest : P360Request
    {
        public GetDocumentInfoRequest(string prjId, string cloudMasterId)
        {
            ProjectId = prjId;
            DocCloudMasterId = cloudMasterId;
        }

        public string DocCloudMasterId { get; set; }

        public string ProjectId { get; set; }

        public override P360Response GetResponseImpl()
        {
            // Blocking on .Result means a failure in the query surfaces as an AggregateException
            // around the real error.
            Document result = System.Threading.Tasks.Task.Run(() =>
            {
                return P360SimpleODataClient.Instance
            .For<ProjectInfo>("Projects").Key(ProjectId)
            .NavigateTo<Document>(p => p.Documents).Key(DocCloudMasterId)
            .FindEntryAsync();
            }).Result;

            return new GetDocumentInfoResponse()
            {
                DocumentInfo = result
            };

        }
    }
}
