/*
 * Fetches every row of one named table in a project's "ProcessPower" dataset through OData,
 * including each row's property map. It follows next-page links until the service reports none,
 * collecting all pages into one list. Each async query runs on the thread pool and is waited on
 * synchronously, so the caller blocks until every page has arrived. Failures surface from Result
 * as an AggregateException.
 */
using Autodesk.Http;
using Autodesk.ProcessPower.P360.Data;
using Simple.OData.Client;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PnIDModeler.Web
{
    public class GetTableRowsRequest : P360Request
    {
        public string ProjectId { get; set; }
        public string TableName { get; set; }

        internal GetTableRowsRequest(string prjId, string tableName)
        {
            ProjectId = prjId;
            TableName = tableName;
        }
        public override P360Response GetResponseImpl()
        {
            // Collects feed annotations, including the next-page link that controls the loop
            // below.
            ODataFeedAnnotations ann = new ODataFeedAnnotations();


            // Task.Run puts the async query on the thread pool, so its awaits do not resume on the
            // caller's context while Result blocks that context.
            IEnumerable<Row> rowsResult = Task.Run(async (
                ) => await
                P360SimpleODataClient.Instance.For<ProjectInfo>("Projects")
                .Key(ProjectId)
                .NavigateTo<DataSetInfo>(p => p.DataSets)
                .Key("ProcessPower")
                .NavigateTo<Table>(p => p.Tables)
                .Key(TableName)
                .NavigateTo<Row>(p => p.Rows)
                .WithProperties(p => p.Properties)
                .FindEntriesAsync(ann)
                ).Result;

            List<Row> list = new List<Row>();
            list.AddRange(rowsResult);

            // Each next page request updates ann.NextPageLink; it is null after the last page.
            while (ann.NextPageLink != null)
            {
                // Runs the same navigation path, but fetches from the stored link and refreshes
                // the annotations in place.
                rowsResult = Task.Run(async () => await
                    P360SimpleODataClient.Instance.For<ProjectInfo>("Projects")
                    .Key(ProjectId)
                    .NavigateTo<DataSetInfo>(p => p.DataSets)
                    .Key("ProcessPower")
                    .NavigateTo<Table>(p => p.Tables)
                    .Key(TableName)
                    .NavigateTo<Row>(p => p.Rows)
                    .WithProperties(p => p.Properties)
                    .FindEntriesAsync(ann.NextPageLink, ann)
                    ).Result;
                list.AddRange(rowsResult);
            }

            // Rows come back in page order, then in the order within each page.
            return new GetTableRowsResponse { TableRowsList = list };
        }
    }
}
