/*
 * Result type holding a JSON string that only this assembly sets.
 */
namespace PnIDModeler.Web
{
    public class GetAllLineGroupsAndEndPartsResponse : P360Response
    {
        public string JsonResult { get; internal set; }
    }
}
