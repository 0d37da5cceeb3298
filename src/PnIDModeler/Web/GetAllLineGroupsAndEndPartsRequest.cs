/*
 * Asks the P360 data API for the part ids of the PnID line groups in one project and hands back
 * the server's JSON body unparsed, as the JsonResult of a GetAllLineGroupsAndEndPartsResponse.
 */
using Autodesk.ProcessPower.P360.Data;

namespace PnIDModeler.Web
{
    public class GetAllLineGroupsAndEndPartsRequest : P360Request
    {
        private string m_projectId;

        public GetAllLineGroupsAndEndPartsRequest(string prjId)
        {
            m_projectId = prjId;
        }

        public string ProjectId
        {
            get { return m_projectId; }
            set { m_projectId = value; }
        }

        public override P360Response GetResponseImpl()
        {
            string message = "";

            #region get partid of line groups
            // The project id goes into the query unchanged, between single quotes, and the data
            // set id is the fixed 'PnID'.
            string remoteUri = string.Format("{0}/PartIdsOfPnIDLineGroups?projectId='{1}'&dataSetId='PnID'", ProjectsService.Instance.P360DataAPIRoot, ProjectId);

            using (System.Net.Http.HttpClient httpClient = AdWebServices.CreateSignedClient(remoteUri, null))
            {
                // Result blocks until the reply arrives, and the status is checked before the body
                // is read inside the same using block.
                var resp = httpClient.GetAsync(remoteUri).Result;
                EnsureSuccess(resp);

                message = resp.Content.ReadAsStringAsync().Result;
            }

            #endregion

            return new GetAllLineGroupsAndEndPartsResponse() { JsonResult = message };
        }
    }
}
