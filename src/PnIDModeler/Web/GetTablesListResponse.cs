/*
 * Result type carrying a list of tables, set only within this assembly.
 */
using Autodesk.ProcessPower.P360.Data;
using System.Collections.Generic;

namespace PnIDModeler.Web
{
    public class GetTablesListResponse : P360Response
    {
        public List<Table> TablesList { get; internal set; }
    }
}
