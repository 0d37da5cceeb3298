/*
 * Carries the Document found by GetDocumentInfoRequest; only code in this assembly can set it.
 */
using Autodesk.ProcessPower.P360.Data;

namespace PnIDModeler.Web
{
    public class GetDocumentInfoResponse : P360Response
    {
        public Document DocumentInfo { get; internal set; }
    }
}
