/*
 * Collects the PnID line groups of one project that the OData service reports for a given drawing,
 * with each group's Properties loaded. The first query filters on the drawing id. The loop then
 * follows the server's next-page link, appending each page, until no link is left. Waiting on
 * Result makes the whole request synchronous for whoever calls GetResponseImpl.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.ProcessPower.P360.Data;
using Simple.OData.Client;

namespace PnIDModeler.Web
{
    public class GetPipeLineGroupsRequest : P360Request
    {
        private string m_projectId;
        private string m_drawingId;

        internal GetPipeLineGroupsRequest(string prjId, string drawingId)
        {
            m_projectId = prjId;
            m_drawingId = drawingId;
        }

        public string ProjectId
        {
            get { return m_projectId; }
            set { m_projectId = value;}
        }

        public string DrawingId 
        {
            get { return m_drawingId; } 
            set { m_drawingId = value;}
        }

        public override P360Response GetResponseImpl()
        {
            // Each FindEntriesAsync call writes into this object the next-page link of the page it
            // read, and the while loop tests that link.
            var annotations = new ODataFeedAnnotations();

            #region get items from P360 Public API
            var page = Task.Run(() =>
            {
                return P360SimpleODataClient.Instance.For<ProjectInfo>("Projects")
                .Key(ProjectId)
                .NavigateTo<DataSetInfo>(p => p.DataSets)
                .Key("PnID")
                .As<PnIdDataSetInfo>()
                .NavigateTo<PnIdLineGroup>(p => p.LineGroups)
                .Filter(p => p.Drawings.Any(y => y.Id == DrawingId))
                .WithProperties(p => p.Properties)
                .FindEntriesAsync(annotations);
            }).Result;
            #endregion

            var lineGroups = new List<PnIdLineGroup>(page);

            while (annotations.NextPageLink != null)
            {
                page = Task.Run(() =>
                {
                    return P360SimpleODataClient.Instance.For<ProjectInfo>("Projects")
                    .Key(ProjectId)
                    .NavigateTo<DataSetInfo>(p => p.DataSets)
                    .Key("PnID")
                    .As<PnIdDataSetInfo>()
                    .NavigateTo<PnIdLineGroup>(p => p.LineGroups)
                    .WithProperties(p => p.Properties)
                    .FindEntriesAsync(annotations.NextPageLink, annotations);
                }).Result;

                lineGroups.AddRange(page);
            }

            return new GetPipeLineGroupsResponse() { PipeLineGroups = lineGroups };
        }
    }

    public class GetPipeLineGroupsResponse : P360Response
    {
        public List<PnIdLineGroup> PipeLineGroups { get; internal set; }
    }
}
