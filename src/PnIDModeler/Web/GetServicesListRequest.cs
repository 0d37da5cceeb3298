/*
 * Builds a map from service code to description for a project's PnID data set, sorted by code. It
 * first reads the rows of the PnPPicklists table named "Services". For each of those, the rows of
 * PnPPicklistValues whose PicklistId equals that row's PnPID supply codes and descriptions.
 * Service values found in the PipeLineGroup table are then added with an empty description when
 * the map lacks them. One ODataFeedAnnotations object is shared by every query, so each paging
 * loop must finish before the next query starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.ProcessPower.P360.Data;
using Simple.OData.Client;

namespace PnIDModeler.Web
{
    public class GetServicesListRequest : P360Request
    {
        private string m_projectId;

        internal GetServicesListRequest(string prjId)
        {
            m_projectId = prjId;
        }

        public string ProjectId 
        {
            get { return m_projectId; }
            set { m_projectId = value ; }
        }

        public override P360Response GetResponseImpl()
        {
            // Keyed by service code: picklist values overwrite an existing entry, while line-group
            // values are added only when the code is missing.
            var services = new Dictionary<string, string>();
            // Every FindEntriesAsync call sets this object's next-page link, and all the paging
            // loops below test it.
            var annotations = new ODataFeedAnnotations();

            #region list of services from PicklistValuesTable
            var picklistPage = Task.Run(() =>
            {
                return P360SimpleODataClient.Instance.For<ProjectInfo>("Projects")
                .Key(ProjectId)
                .NavigateTo<DataSetInfo>(p => p.DataSets)
                .Key("PnID")
                .NavigateTo<Table>(p => p.Tables)
                .Key("PnPPicklists")
                .NavigateTo<Row>(p => p.Rows)
                .Filter(p => p.Properties["PicklistName"] == "Services")
                .WithProperties(p => p.Properties)
                .FindEntriesAsync(annotations);
            }).Result;
            #endregion

            // Every page of picklist rows is read before the loop below reuses annotations.
            var picklistRows = new List<Row>(picklistPage);
            while (annotations.NextPageLink != null)
            {
                picklistRows.AddRange(Task.Run(() =>
                {
                    return P360SimpleODataClient.Instance.For<ProjectInfo>("Projects")
                    .Key(ProjectId)
                    .NavigateTo<DataSetInfo>(p => p.DataSets)
                    .Key("PnID")
                    .NavigateTo<Table>(p => p.Tables)
                    .Key("PnPPicklists")
                    .NavigateTo<Row>(p => p.Rows)
                    .Filter(p => p.Properties["PicklistName"] == "Services")
                    .WithProperties(p => p.Properties)
                    .FindEntriesAsync(annotations.NextPageLink, annotations);
                }).Result);
            }

            foreach (Row service in picklistRows)
            {
                try 
                {
                    // The PnPID of the picklist row links it to its rows in the PnPPicklistValues
                    // table.
                    object picklistId = service.Properties["PnPID"];

                    #region list of service descriptions from picklist values table
                    var valuesPage = Task.Run(() =>
                    {
                        return P360SimpleODataClient.Instance.For<ProjectInfo>("Projects")
                        .Key(ProjectId)
                        .NavigateTo<DataSetInfo>(p => p.DataSets)
                        .Key("PnID")
                        .NavigateTo<Table>(p => p.Tables)
                        .Key("PnPPicklistValues")
                        .NavigateTo<Row>(p => p.Rows)
                        .Filter(p => p.Properties["PicklistId"] == picklistId)
                        .WithProperties(p => p.Properties)
                        .FindEntriesAsync(annotations);
                    }).Result;
                    #endregion

                    var descRows = new List<Row>(valuesPage);
                    // This inner loop drains the value pages before the outer loop issues its next
                    // query, since both read the same annotations.
                    while (annotations.NextPageLink != null)
                    {
                        descRows.AddRange(Task.Run(() =>
                        {
                            return P360SimpleODataClient.Instance.For<ProjectInfo>("Projects")
                            .Key(ProjectId)
                            .NavigateTo<DataSetInfo>(p => p.DataSets)
                            .Key("PnID")
                            .NavigateTo<Table>(p => p.Tables)
                            .Key("PnPPicklistValues")
                            .NavigateTo<Row>(p => p.Rows)
                            .Filter(p => p.Properties["PicklistId"] == picklistId)
                            .WithProperties(p => p.Properties)
                            .FindEntriesAsync(annotations.NextPageLink, annotations);
                        }).Result);
                    }

                    foreach (Row descRow in descRows)
                    {
                        object serviceId = descRow.Properties["PicklistValue"];
                        // A missing or null description reads as empty, like a code without one.
                        object serviceDesc;
                        descRow.Properties.TryGetValue("PicklistValueDescription", out serviceDesc);
                        // Indexer assignment overwrites, so a code listed in more than one
                        // picklist keeps the description read last.
                        services[serviceId.ToString()] = Convert.ToString(serviceDesc);
                    }
                }
                catch { }
            }

            #region list of services from pipline group table
            var lineGroupPage = Task.Run(() =>
            {
                return P360SimpleODataClient.Instance.For<ProjectInfo>("Projects")
                .Key(ProjectId)
                .NavigateTo<DataSetInfo>(p => p.DataSets)
                .Key("PnID")
                .NavigateTo<Table>(p => p.Tables)
                .Key("PipeLineGroup")
                .NavigateTo<Row>(p => p.Rows)
                .WithProperties(p => p.Properties)
                .FindEntriesAsync(annotations);
            }).Result;
            #endregion

            var lineGroupRows = new List<Row>(lineGroupPage);
            while (annotations.NextPageLink != null)
            {
                lineGroupRows.AddRange(Task.Run(() =>
                {
                    return P360SimpleODataClient.Instance.For<ProjectInfo>("Projects")
                    .Key(ProjectId)
                    .NavigateTo<DataSetInfo>(p => p.DataSets)
                    .Key("PnID")
                    .NavigateTo<Table>(p => p.Tables)
                    .Key("PipeLineGroup")
                    .NavigateTo<Row>(p => p.Rows)
                    .WithProperties(p => p.Properties)
                    .FindEntriesAsync(annotations.NextPageLink, annotations);
                }).Result);
            }

            foreach (Row p in lineGroupRows)
            {
                // Rows without a Service property, or with a null or blank value, add nothing.
                if (p.Properties.ContainsKey("Service") == true)
                {
                    object value = p.Properties["Service"];

                    if (value != null)
                    {
                        // Trimmed so that, for example, " A " and "A" count as one code, while
                        // codes from the picklist values are stored untrimmed.
                        string val = value.ToString().Trim();

                        // A code already taken from the picklists keeps its description, and only
                        // new codes get an empty one.
                        if (!string.IsNullOrEmpty(val) && !services.ContainsKey(val))
                        {
                            services[val] = "";
                        }
                    }
                }
            }

            Dictionary<string, string> retVal = new Dictionary<string, string>();

            // OrderBy uses the default string comparer, so codes are copied into the returned
            // dictionary in culture-sensitive ascending order.
            foreach (KeyValuePair<string, string> kvp in services.OrderBy(tt=>tt.Key))
                retVal.Add(kvp.Key, kvp.Value);

            return new GetServicesListResponse() { ServicesList = retVal};
        }
    }
}
