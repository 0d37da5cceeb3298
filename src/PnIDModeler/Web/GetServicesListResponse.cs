/*
 * Returns the map from service code to description built by GetServicesListRequest, filled in code
 * order.
 */
using System.Collections.Generic;
using Autodesk.ProcessPower.P360.Data;

namespace PnIDModeler.Web
{
    public class GetServicesListResponse : P360Response
    {
        public Dictionary<string, string> ServicesList { get; internal set; }    
    }
}
