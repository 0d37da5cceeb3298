/*
 * Lists the tables of a project's ProcessPower data set, following next-page links until all pages
 * are collected. The same file also holds GetTableRowsResponse, a holder for a list of table rows.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Autodesk.ProcessPower.P360.Data;
using Simple.OData.Client;

namespace PnIDModeler.Web
{
    public class GetTablesListRequest : P360Request
    {
        private string m_projectId;

        internal GetTablesListRequest(string prjId)
        {
            m_projectId = prjId;
        }

        public string ProjectId
        {
            get { return m_projectId; }
            set { m_projectId = value; }
        }

        public override P360Response GetResponseImpl()
        {
            // Each query fills this with the link to the following page, and null means the last
            // page has been read.
            var annotations = new ODataFeedAnnotations();

            var page = Task.Run(() =>
            {
                return P360SimpleODataClient.Instance.For<ProjectInfo>("Projects")
                .Key(ProjectId)
                .NavigateTo<DataSetInfo>(p => p.DataSets)
                .Key("ProcessPower")
                .NavigateTo<Table>(p => p.Tables)
                .FindEntriesAsync(annotations);
            }).Result;

            var rawlist = new List<Table>(page);

            while (annotations.NextPageLink != null)
            {
                page = Task.Run(() =>
                {
                    return P360SimpleODataClient.Instance.For<ProjectInfo>("Projects")
                    .Key(ProjectId)
                    .NavigateTo<DataSetInfo>(p => p.DataSets)
                    .Key("ProcessPower")
                    .NavigateTo<Table>(p => p.Tables)
                    .FindEntriesAsync(annotations.NextPageLink, annotations);
                }).Result;
                rawlist.AddRange(page);
            }
            return new GetTablesListResponse() { TablesList = rawlist };
        }
    }

    /// <summary>
    /// Holds the rows that GetTableRowsRequest reads.
    /// </summary>
    public class GetTableRowsResponse : P360Response
    {
        /// <summary>
        /// Any caller can read the list, but it is set only from within this assembly.
        /// </summary>
        public List<Row> TableRowsList { get; internal set; }
    }
}
