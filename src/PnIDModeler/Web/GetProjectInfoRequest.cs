/*
 * Reads a single project by its id from the P360 OData Projects set and returns it in a
 * GetProjectInfoResponse.
 */
using System.Linq;
using System.Threading.Tasks;
using Autodesk.ProcessPower.P360.Data;
using Simple.OData.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PnIDModeler.Web
{
    public class GetProjectInfoRequest : P360Request
    {
        public GetProjectInfoRequest(string prjId)
        {
            this.ProjectId = prjId;
        }

        public string ProjectId { get; set; }

        public override P360Response GetResponseImpl()
        {
            #region get items from P360 Public API
            // Waiting on Result makes the call synchronous, and a failure in the query arrives
            // wrapped in an AggregateException.
            var project = Task.Run(() =>
            {
                return P360SimpleODataClient.Instance.For<ProjectInfo>("Projects")
                .Key(this.ProjectId)
                .FindEntryAsync();
            }).Result;
            #endregion

            return new GetProjectInfoResponse() { Project = project };
        }
    }
}
