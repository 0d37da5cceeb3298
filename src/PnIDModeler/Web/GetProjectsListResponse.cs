/*
 * Holds the full project list gathered by GetProjectsListRequest, and the type is visible only
 * inside this assembly.
 */
using System.Collections.Generic;
using Autodesk.ProcessPower.P360.Data;

namespace PnIDModeler.Web
{
    internal class GetProjectsListResponse : P360Response
    {
        public List<ProjectInfo> ProjectsList { get; internal set; }
    }
}
