/*
 * Carries the ProjectItemInfo built by GetProjectItemInfoRequest for one matching document.
 */
using Autodesk.ProcessPower.P360.Data;

namespace PnIDModeler.Web
{
    public class GetProjectItemInfoResponse : P360Response
    {
        public ProjectItemInfo ProjectItem { get; internal set; }
    }
}
