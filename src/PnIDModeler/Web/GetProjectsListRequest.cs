/*
 * Lists every project the P360 OData service returns, reading page after page until the server
 * sends no next-page link, and returns them all in one list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Autodesk.ProcessPower.P360.Data;
using Simple.OData.Client;

namespace PnIDModeler.Web
{
    public class GetProjectsListRequest : P360Request
    {
        internal GetProjectsListRequest() { }

        public override P360Response GetResponseImpl()
        {
            var annotations = new ODataFeedAnnotations();

            var page = Task.Run(() =>
            {
                return P360SimpleODataClient.Instance.For<ProjectInfo>("Projects").FindEntriesAsync(annotations);
            }).Result;

            var rawlist = new List<ProjectInfo>(page);

            while (annotations.NextPageLink != null)
            {
                page = Task.Run(() =>
                {
                    // Each call refreshes annotations, so a page without a next link ends the
                    // loop, and pages are appended in the order they are read.
                    return P360SimpleODataClient.Instance.For<ProjectInfo>("Projects").FindEntriesAsync(annotations.NextPageLink, annotations);
                }).Result;
                rawlist.AddRange(page);
            }
            return new GetProjectsListResponse() { ProjectsList = rawlist };
        }
    }
}
