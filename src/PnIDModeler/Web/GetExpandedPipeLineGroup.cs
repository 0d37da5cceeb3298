/*
 * Builds a fully loaded pipe line group from a project's PnID dataset: first the group with its
 * drawings and properties, then its lines, then the start, inline and end parts of each line.
 * Every query is started with Task.Run and waited on with .Result, so the queries run one after
 * another on the calling thread's time. For a group with n lines this makes 2 + 3n round trips;
 * for example, 4 lines take 14. No exceptions are caught, so a failed query ends the request, and
 * nothing is returned for the group.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

using Autodesk.ProcessPower.P360;
using Autodesk.ProcessPower.P360.Data;
using Simple.OData.Client;

namespace PnIDModeler.Web
{
    /// <summary>
    /// Holds the project, drawing and line-group keys used to address the OData query; DrawingId is
    /// stored but is not part of any query path here.
    /// </summary>
    public class GetExpandedPipeLineGroupRequest : P360Request
    {
        private string m_projectId;
        private string m_drawingId;
        private string m_linegroupId;
        /// <summary>
        /// Internal, so requests are created only within this assembly; the properties can still be
        /// changed afterwards, before the response is requested.
        /// </summary>
        internal GetExpandedPipeLineGroupRequest(string prjId, string drawingId, string linegroupId)
        {
            this.m_projectId = prjId;
            this.m_drawingId = drawingId;
            this.m_linegroupId = linegroupId;
        }

        public string ProjectId
        {
            get { return m_projectId; }
            set { m_projectId = value; }
        }

        public string DrawingId
        {
            get { return m_drawingId; }
            set { m_drawingId = value; }
        }

        public string LineGroupId
        {
            get { return m_linegroupId; }
            set { m_linegroupId = value; }
        }

        [HandleProcessCorruptedStateExceptions]
        public override P360Response GetResponseImpl()
        {
            // Loads the line group itself with its Drawings expanded; its Lines collection is
            // filled separately below rather than through an expand.
            PnIdLineGroup linegroup = Task.Run<PnIdLineGroup>(() =>
                                                                    P360SimpleODataClient.Instance.For<ProjectInfo>("Projects").Key(ProjectId)
                                                                   .NavigateTo<DataSetInfo>(p => p.DataSets)
                                                                   .Key("PnID").As<PnIdDataSetInfo>()
                                                                   .NavigateTo<PnIdLineGroup>(p => p.LineGroups)
                                                                   .Key(LineGroupId)
                                                                   .Expand(p => p.Drawings)
                                                                   .WithProperties(p => p.Properties)
                                                                  .FindEntryAsync()
                                                                 ).Result;

            // Lines are fetched through the group's Lines navigation, with EntityLinks and
            // Drawings expanded on each line, but without their parts.
            IEnumerable<PnIdLine> lines = Task.Run<IEnumerable<PnIdLine>>(() =>
                                                                                    P360SimpleODataClient.Instance.For<ProjectInfo>("Projects").Key(ProjectId)
                                                                                   .NavigateTo<DataSetInfo>(p => p.DataSets)
                                                                                   .Key("PnID").As<PnIdDataSetInfo>()
                                                                                   .NavigateTo<PnIdLineGroup>(p => p.LineGroups)
                                                                                   .Key(LineGroupId)
                                                                                   .NavigateTo<PnIdLine>(p => p.Lines)
                                                                                   .Expand(p => p.EntityLinks)
                                                                                   .Expand(p => p.Drawings)
                                                                                   .WithProperties(p => p.Properties)
                                                                                  .FindEntriesAsync()
                                                                                 ).Result;
            // Replaces whatever Lines the group entry already held with the lines just fetched, so
            // the loop below fills parts on these objects.
            linegroup.Lines = new List<PnIdLine>(lines);
            // Each line needs three queries, start, inline and end parts, each keyed by line.Id
            // under the same group path.
            foreach (PnIdLine line in linegroup.Lines)
            {
                // Start parts come from the StartParts navigation, with each part's EntityLinks
                // and Drawings expanded.
                IEnumerable<PnIdPart> parts = Task.Run<IEnumerable<PnIdPart>>(() =>
                                                                                            P360SimpleODataClient.Instance.For<ProjectInfo>("Projects").Key(ProjectId)
                                                                    .NavigateTo<DataSetInfo>(p => p.DataSets)
                                                                    .Key("PnID").As<PnIdDataSetInfo>()
                                                                    .NavigateTo<PnIdLineGroup>(p => p.LineGroups)
                                                                       .Key(LineGroupId)
                                                                    .NavigateTo<PnIdLine>(p => p.Lines)
                                                                       .Key(line.Id)
                                                                    .NavigateTo<PnIdPart>(p => p.StartParts)
                                                                    .Expand(p => p.EntityLinks)
                                                                    .Expand(p => p.Drawings)
                                                                    .WithProperties(p => p.Properties)
                                                                                .FindEntriesAsync()
                                                                    ).Result;

                // A failure fetching start parts ends the whole request.
                line.StartParts = new List<PnIdPart>(parts);

                // A failure here ends the whole request, as it does for start and end parts.
                parts = Task.Run<IEnumerable<PnIdPart>>(() =>
                                                                       P360SimpleODataClient.Instance.For<ProjectInfo>("Projects").Key(ProjectId)
                                                               .NavigateTo<DataSetInfo>(p => p.DataSets)
                                                               .Key("PnID").As<PnIdDataSetInfo>()
                                                               .NavigateTo<PnIdLineGroup>(p => p.LineGroups)
                                                                  .Key(LineGroupId)
                                                               .NavigateTo<PnIdLine>(p => p.Lines)
                                                                  .Key(line.Id)
                                                               .NavigateTo<PnIdPart>(p => p.InlineParts)
                                                               .Expand(p => p.EntityLinks)
                                                               .Expand(p => p.Drawings)
                                                                   .OrderBy("ParamOnLine")
                                                               .WithProperties(p => p.Properties)
                                                                           .FindEntriesAsync()
                                                               ).Result;

                // Inline parts arrive sorted by the server on their ParamOnLine property, in
                // ascending order, and keep that order in this list.
                line.InlineParts = new List<PnIdPart>(parts);

                // End parts use the same path and expansions as start parts, with the EndParts
                // navigation instead.
                parts = Task.Run<IEnumerable<PnIdPart>>(() =>
                                                                   P360SimpleODataClient.Instance.For<ProjectInfo>("Projects").Key(ProjectId)
                                                           .NavigateTo<DataSetInfo>(p => p.DataSets)
                                                           .Key("PnID").As<PnIdDataSetInfo>()
                                                           .NavigateTo<PnIdLineGroup>(p => p.LineGroups)
                                                              .Key(LineGroupId)
                                                           .NavigateTo<PnIdLine>(p => p.Lines)
                                                              .Key(line.Id)
                                                           .NavigateTo<PnIdPart>(p => p.EndParts)
                                                           .Expand(p => p.EntityLinks)
                                                           .Expand(p => p.Drawings)
                                                            .WithProperties(p => p.Properties)
                                                                       .FindEntriesAsync()
                                                           ).Result;
                line.EndParts = new List<PnIdPart>(parts);
            }
            // The response holds the group object built above, with its Lines and each line's
            // three part lists filled in.
            return new GetExpandedPipeLineGroupResponse { LineGroup = linegroup };
        }
    }

    public class GetExpandedPipeLineGroupResponse : P360Response
    {
        /// <summary>
        /// Only code in this assembly can set LineGroup; callers read it.
        /// </summary>
        public PnIdLineGroup LineGroup { get; internal set; }
    }

}
