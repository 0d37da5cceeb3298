/*
 * Carries the project that GetProjectInfoRequest reads, and only code in this assembly can set it.
 */
using Autodesk.ProcessPower.P360.Data;

namespace PnIDModeler.Web
{
    public class GetProjectInfoResponse : P360Response
    {
        public GetProjectInfoResponse() { }

        public ProjectInfo Project 
        {
            get;internal set;
        }
    }
}
