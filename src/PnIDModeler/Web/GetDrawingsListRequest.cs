using Autodesk.ProcessPower.P360.Data;

namespace PnIDModeler.Web
{
}
