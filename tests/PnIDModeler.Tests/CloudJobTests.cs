/*
 * Checks the add-in's cloud requests end to end against a local TestCloud service. Each test
 * either starts that service with its seed data (Start) or edits the data first through a callback
 * (Serve), with an optional page size. It then calls the add-in's request factories, request
 * classes or services, and asserts on the parsed results. It can also assert on cloud.Requests,
 * the requests the service recorded. Two pieces of static state are shared, ClientApp.HostApp and
 * ProjectsService.Instance, as well as the add-in's config file. The helpers WithHost and
 * WithConfig change these and always reset them in finally, so a failing assertion does not leak
 * into later tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using Autodesk.ProcessPower.P360.Data;
using Autodesk.ProcessPower.ProjectManagerUI;
using Newtonsoft.Json.Linq;
using PnIDModeler.Web;
using Simple.OData.Client;
using Xunit;

namespace PnIDModeler.Tests
{
    /// <summary>
    /// The add-in's cloud jobs, run through its own request factories and services against the
    /// cloud stand-in.
    /// </summary>
    public class CloudJobTests
    {
        /// <summary>
        /// Version urn of document CM1 in the seed data. Both the document-info test and the
        /// project-item test expect it.
        /// </summary>
        private const string UrnA = "urn:adsk.wipprod:fs.file:vf.CM1?version=2";

        /// <summary>
        /// Assumes the data has at least one project with at least one data set, or the indexing
        /// fails. The returned node is the child itself, so edits made through it change d.
        /// </summary>
        private static JObject PnId(JObject data)
        {
            return (JObject)data["Projects"][0]["DataSets"][0];
        }

        /// <summary>Runs body with the add-in's PnPCloudConfig.json edited by change; puts it back after.</summary>
        private static void WithConfig(Action<JObject> change, Action body)
        {
            // The file is read before the change is applied, so finally restores the exact
            // original text even when change or body throws.
            string path = Utils.GetPluginPath("PnPCloudConfig.json");
            string original = File.ReadAllText(path);
            try
            {
                JObject config = JObject.Parse(original);
                change(config);
                File.WriteAllText(path, config.ToString());
                // ProjectsService.Instance is cleared so that the next read builds a new instance
                // from the edited file; ProjectsService_RootsAndVersionFromConfig relies on this.
                ProjectsService.Instance = null;
                body();
            }
            finally
            {
                File.WriteAllText(path, original);
                // Clears again, so no instance built from the edited config survives for later
                // tests.
                ProjectsService.Instance = null;
            }
        }

        /// <summary>
        /// A response of another type throws InvalidCastException. A null response stays null
        /// through the cast, so reading a property of it then throws.
        /// </summary>
        private static T Get<T>(P360Request request) where T : P360Response
        {
            return (T)request.GetResponse();
        }

        private static void WithHost(RecordingHost host, Action body)
        {
            ClientApp.HostApp = host;
            try
            {
                body();
            }
            finally
            {
                // Resets to null rather than to the earlier host, so tests must not nest WithHost.
                ClientApp.HostApp = null;
            }
        }

        [Fact]
        public void ProjectsList_ReadsEveryPage()
        {
            // Adds P2 and P3 after P1, with a page size of 1. That gives three pages, and three
            // requests prove that every next-page link was followed.
            using (var cloud = TestCloud.Serve(d => { d["Projects"][0].AddAfterSelf(new[] { new JObject { ["Id"] = "P2" }, new JObject { ["Id"] = "P3" } }); }, 1))
            {
                var list = Get<GetProjectsListResponse>(AdWebServices.CreateGetProjectsListRequest()).ProjectsList;
                Assert.Equal(new[] { "P1", "P2", "P3" }, list.Select(p => p.Id));
                Assert.Equal("Sample Plant", list[0].Name);
                Assert.Equal(3, cloud.Requests.Count);
            }
        }

        [Fact]
        public void OpenPnIdProject_ReadsTheProject_NullOrRethrowWhenUnknown()
        {
            var host = new RecordingHost();
            WithHost(host, () =>
            {
                using (TestCloud.Start())
                {
                    ProjectInfo project = P360OpenProjectDialogViewModel.OpenPnIdProject("P1");
                    Assert.Equal("Sample Plant", project.Name);
                    Assert.Equal("bucket-p1", project.Bucket);
                    Assert.Equal("b.P1", project.A360_Link.Link);
                    Assert.Equal(new DateTimeOffset(2024, 3, 1, 10, 0, 0, TimeSpan.Zero), project.ModifiedAt);

                    // An unknown id gives null and writes exactly one journal comment.
                    Assert.Null(P360OpenProjectDialogViewModel.OpenPnIdProject("P9"));
                    Assert.StartsWith("OpenPnIdProject: ", Assert.Single(host.JournalComments));
                    // With the second argument true, the 404 is rethrown instead. The journal
                    // count rising to 2 shows that this path still writes its comment.
                    var e = Assert.Throws<Exception>(() => P360OpenProjectDialogViewModel.OpenPnIdProject("P9", true));
                    Assert.StartsWith("404", e.Message);
                    Assert.Equal(2, host.JournalComments.Count);
                }
            });
        }

        [Fact]
        public void DocumentInfo_ReadsTheDrawingsDocument()
        {
            using (TestCloud.Start())
            {
                Document doc = Get<GetDocumentInfoResponse>(AdWebServices.CreateGetDocumentInfoRequest("P1", "CM1")).DocumentInfo;
                Assert.Equal(UrnA, doc.VersionUrn);
                Assert.Equal("Bob Designer", doc.Lock.User.Name);
                Assert.Equal(new[] { "Created", "Added valves" }, doc.Revisions.Select(r => r.Comments));
            }
        }

        [Fact]
        public void PipeLineGroups_OfOneDrawing()
        {
            using (TestCloud.Start())
            {
                var groups = Get<GetPipeLineGroupsResponse>(AdWebServices.CreateGetPipeLineGroupsRequest("P1", "6")).PipeLineGroups;
                // Drawing 6 lies on groups 7 and 20, but drawing 5 lies only on 7, so the request
                // filters groups by drawing.
                Assert.Equal(new[] { "7", "20" }, groups.Select(g => g.Id));
                Assert.Equal("PW-1002", groups[1].Properties["Tag"]);
                Assert.Equal("7", Get<GetPipeLineGroupsResponse>(AdWebServices.CreateGetPipeLineGroupsRequest("P1", "5")).PipeLineGroups.Single().Id);
            }
        }

        [Fact]
        public void ExpandedPipeLineGroup_LinesAndParts_InlinePartsInLineOrder()
        {
            using (TestCloud.Start())
            {
                PnIdLineGroup group = Get<GetExpandedPipeLineGroupResponse>(AdWebServices.CreateGetExpandedPipeLineGroupRequest("P1", "5", "7")).LineGroup;
                Assert.Equal("CW-1001", group.Properties["Tag"]);
                Assert.Equal(new[] { "5", "6" }, group.Drawings.Select(d => d.Id));
                Assert.Equal(new[] { "8", "9" }, group.Lines.Select(l => l.Id));
                PnIdLine line = group.Lines[0];
                Assert.Equal("CW-1001-A", line.Properties["Tag"]);
                Assert.Equal(5, line.EntityLinks.Single().DrawingId);
                Assert.Equal("100", line.StartParts.Single().Id);
                // 14 comes before 12, so inline parts follow their order along the line, not their
                // ids.
                Assert.Equal(new[] { "14", "12" }, line.InlineParts.Select(p => p.Id));
                Assert.Equal("V-102", line.InlineParts[0].Properties["Tag"]);
                Assert.Equal("3B4", line.EndParts.Single().EntityLinks.Single().Handle);
                Assert.Equal("21", group.Lines[1].EndParts.Single().Id);
            }
            // The service fails on line 8's inline parts: the whole request fails.
            using (TestCloud.Serve(d => PnId(d)["LineGroups"][0]["Lines"][0]["InlineParts"][0]["EntityLinks"][0]["DrawingId"] = "x"))
                Assert.Throws<AggregateException>(() => AdWebServices.CreateGetExpandedPipeLineGroupRequest("P1", "5", "7").GetResponse());
        }

        [Fact]
        public void ServicesList_PicklistDescriptionsAndLineGroupCodes_Sorted()
        {
            using (TestCloud.Start(pageSize: 1))
            {
                var services = Get<GetServicesListResponse>(AdWebServices.CreateGetServicesListRequest("P1")).ServicesList;
                // With one service a page, every page is still read. Keys come back sorted, and a
                // code without a picklist description gets an empty value ("PW=").
                Assert.Equal(new[] { "CW=Cooling Water", "PW=", "ST=Steam" }, services.Select(s => s.Key + "=" + s.Value));
            }
        }

        [Fact]
        public void TablesList_OfTheProcessPowerDataSet()
        {
            using (TestCloud.Start(pageSize: 1))
            {
                var tables = Get<GetTablesListResponse>(AdWebServices.CreateGetTablesListRequest("P1")).TablesList;
                Assert.Equal(new[] { "PnPProject", "Equipment", "HandValves" }, tables.Select(t => t.Id));
            }
        }

        [Fact]
        public void TableRows_WithTheirColumns()
        {
            using (TestCloud.Start(pageSize: 3))
            {
                var rows = Get<GetTableRowsResponse>(new GetTableRowsRequest("P1", "HandValves")).TableRowsList;
                // Four rows at three a page take two pages. Row 22 comes from the second page and
                // still carries its columns.
                Assert.Equal(new[] { "12", "14", "16", "22" }, rows.Select(r => r.Id));
                Assert.Equal("V-201", rows[3].Properties["Tag"]);
            }
        }

        [Fact]
        public void LineGroupsAndEndParts_Json()
        {
            using (TestCloud.Start())
            {
                string json = Get<GetAllLineGroupsAndEndPartsResponse>(new GetAllLineGroupsAndEndPartsRequest("P1")).JsonResult;
                var groups = JArray.Parse(json);
                Assert.Equal(new[] { "7", "20" }, groups.Select(g => (string)g["LineGroupId"]));
                Assert.Equal(new[] { "8", "9", "12", "14", "16" }, groups[0]["PartIds"].Values<string>());
                Assert.Equal(new[] { "9", "101" }, groups[1]["EndPartIds"].Values<string>());
            }
        }

        [Fact]
        public void GetProjectItem_FlattensTheRevisions_NullWhenNone()
        {
            // Removes the Lock of the second document, which the last assertion reads as B.dwg.
            using (TestCloud.Serve(d => ((JObject)d["Projects"][0]["Documents"][1]).Remove("Lock")))
            {
                ProjectItemInfo item = CloudDocumentService.GetProjectItem("P1", "FILE", "A.dwg");
                Assert.Equal("CM1", item.Id);
                Assert.Equal("urn:adsk.objects:os.object:bucket-p1/A.dwg", item.A360Id);
                Assert.Equal(UrnA, item.VersionId);
                Assert.Equal("Bob Designer", item.CheckedOutBy);
                Assert.Equal("Ann Engineer", item.Creator);
                Assert.Equal(new DateTimeOffset(2024, 2, 1, 9, 0, 0, TimeSpan.Zero), item.CreatedAt);
                Assert.Equal("Bob Designer", item.ModifiedBy);
                Assert.Equal(new DateTimeOffset(2024, 3, 1, 10, 0, 0, TimeSpan.Zero), item.CheckedInAt);
                // These are the comments of the later of the two revisions read in
                // DocumentInfo_ReadsTheDrawingsDocument, so the flattened item takes Comments from
                // the latest revision.
                Assert.Equal("Added valves", item.Comments);
                // No document has that name, so the result is null, not an empty item.
                Assert.Null(CloudDocumentService.GetProjectItem("P1", "FILE", "C.dwg"));
                // B.dwg is not checked out.
                Assert.Null(CloudDocumentService.GetProjectItem("P1", "FILE", "B.dwg").CheckedOutBy);
            }
        }

        [Fact]
        public void PlantItemInfo_Version2_ItemsWithAnId()
        {
            // Inserts a null entry and an entry with no Id after the first project item. The
            // expected list still has exactly the four items with ids, so such entries are
            // dropped.
            using (TestCloud.Serve(d => d["Projects"][0]["ProjectItems"][0].AddAfterSelf(new JToken[] { JValue.CreateNull(), new JObject { ["Name"] = "no id" } })))
            {
                var items = CloudDocumentService.GetPlantItemInfo("P1");
                Assert.Equal(new[] { "F1", "CM1", "CM2", "CM3" }, items.Select(i => i.Id));
                Assert.Equal("PID DWG/A.dwg", items[1].Name);
                // An empty project id gives null.
                Assert.Null(CloudDocumentService.GetPlantItemInfo(""));
            }
        }

        [Fact]
        public void PlantItemInfo_Version1_ThroughTheZip()
        {
            // Version 1 is set both in the add-in's config and in the served data, so both sides
            // take the older path.
            WithConfig(c => c["p360"]["Version"] = 1, () =>
            {
                using (var cloud = TestCloud.Serve(d => d["ApiVersion"] = 1))
                {
                    var items = CloudDocumentService.GetPlantItemInfo("P1");
                    Assert.Equal(new[] { "F1", "CM1", "CM2", "CM3" }, items.Select(i => i.Id));
                    Assert.Equal("Bob Designer", items[1].CheckedOutBy);
                    // Version 1 reads every item, with its check-out user, from this single call.
                    Assert.Equal("/api/CheckOutProjectItems/P1", cloud.Requests.Single().PathAndQuery);
                }
            });
        }

        [Fact]
        public void DownloadPlantItem_WritesStampsAndLocks_SkipsWhenUnchanged()
        {
            // A unique folder per run keeps runs from sharing files. The nested "PID DWG" folder
            // does not exist yet, so the download must create it.
            string dir = Path.Combine(Path.GetTempPath(), "pnid-" + Guid.NewGuid().ToString("N"));
            string fname = Path.Combine(dir, "PID DWG", "A.dwg");
            try
            {
                using (var cloud = TestCloud.Start())
                {
                    ProjectInfo project = Get<GetProjectInfoResponse>(AdWebServices.CreateGetProjectInfoRequest("P1")).Project;
                    ProjectItemInfo item = CloudDocumentService.GetPlantItemInfo("P1").Single(i => i.Id == "CM1");
                    CloudDocumentService.DownloadPlantItem(project, item, fname, true, true);
                    Assert.Equal("stand-in drawing A", File.ReadAllText(fname));
                    // The file's write time is set to the item's ModifiedAt; the next call
                    // compares it to decide whether the file is unchanged.
                    Assert.Equal(item.ModifiedAt.Value.UtcDateTime, File.GetLastWriteTimeUtc(fname));
                    Assert.True(File.GetAttributes(fname).HasFlag(FileAttributes.ReadOnly));

                    // With the last argument false, the file is not fetched again because its
                    // stamp matches; only one /oss/ request exists. The ReadOnly flag is still
                    // cleared.
                    CloudDocumentService.DownloadPlantItem(project, item, fname, true, false);
                    Assert.Single(cloud.Requests, r => r.PathAndQuery.StartsWith("/oss/"));
                    Assert.False(File.GetAttributes(fname).HasFlag(FileAttributes.ReadOnly));

                    // A missing local file is fetched without bOverride too.
                    File.Delete(fname);
                    CloudDocumentService.DownloadPlantItem(project, item, fname, false, false);
                    Assert.Equal("stand-in drawing A", File.ReadAllText(fname));
                }
            }
            finally
            {
                // ReadOnly is cleared first, since Directory.Delete fails on a read-only file.
                if (File.Exists(fname))
                    File.SetAttributes(fname, FileAttributes.Normal);
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void WaitJobRequestComplete_CompletedFailedOrTimedOut()
        {
            using (TestCloud.Start())
            {
                var ticks = new List<int>();
                // J-slow completes within four polls. The callback is called with 1 and then 2
                // before completion.
                Assert.Equal("{\"data\":[]}", CloudDocumentService.WaitJobRequestComplete("J-slow", 4, ticks.Add).Data);
                Assert.Equal(new[] { 1, 2 }, ticks);
                // A failed job throws at once with this message, whatever the poll limit.
                Assert.Equal("Plant job failed!", Assert.Throws<Exception>(() => CloudDocumentService.WaitJobRequestComplete("J-failed", 4, null)).Message);
            }
            // A new cloud is started so that this case does not depend on polls already made in
            // the first one. Two polls are too few for J-slow.
            using (TestCloud.Start())
                Assert.Equal("Plant job time out!", Assert.Throws<Exception>(() => CloudDocumentService.WaitJobRequestComplete("J-slow", 2, null)).Message);
        }

        [Fact]
        public void Signing_BearerTokenOnEveryClient()
        {
            using (var cloud = TestCloud.Start())
            {
                using (var client = AdWebServices.CreateSignedClient(null, "application/json"))
                    Assert.Equal(HttpStatusCode.OK, client.GetAsync("http://127.0.0.1:5360/plant-projects/hubs").Result.StatusCode);
                Get<GetProjectInfoResponse>(AdWebServices.CreateGetProjectInfoRequest("P1"));
                using (var client = new HttpClient(new OAuth1HttpClientHandler()))
                {
                    var request = new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1:5360/oss/buckets/bucket-p1/objects/none");
                    request.Headers.Authorization = new AuthenticationHeaderValue("Basic", "eDp5");
                    Assert.Equal(HttpStatusCode.NotFound, client.SendAsync(request).Result.StatusCode);
                }
                // The three requests are: the signed client, the project-info request, and the
                // OAuth1 handler's request.
                Assert.Equal(3, cloud.Requests.Count);
                // The third request was sent with a Basic header, yet it arrived with the Bearer
                // token. So the handler replaces an Authorization header that is already set, and
                // a 404 answer is still recorded.
                Assert.All(cloud.Requests, r => Assert.Equal("Bearer stand-in-access-token", r.Authorization));
            }
        }

        [Fact]
        public void ProjectsService_RootsAndVersionFromConfig()
        {
            // Cleared first so the values come from the current config, not from an instance left
            // by another test.
            ProjectsService.Instance = null;
            Assert.Equal("http://127.0.0.1:5360/api", ProjectsService.Instance.P360APIRoot);
            Assert.Equal("http://127.0.0.1:5360/odata", ProjectsService.Instance.P360DataAPIRoot);
            Assert.Equal("http://127.0.0.1:5360/derivativeservice/v2", ProjectsService.Instance.DerivativesHost);
            Assert.Equal(2, ProjectsService.Instance.P360APIVersion);
            // Any version but 2 is 1, whose root is p360api's; host urls lose a trailing '/'.
            WithConfig(c => { c["p360"]["Version"] = 3; c["ds"]["host"]["path"] = "ds/"; }, () =>
            {
                Assert.Equal(1, ProjectsService.Instance.P360APIVersion);
                Assert.Equal("http://127.0.0.1:5360/api/", ProjectsService.Instance.P360APIRoot);
                Assert.Equal("http://127.0.0.1:5360/ds", ProjectsService.Instance.DerivativesHost);
            });
        }

        [Fact]
        public void Filters_PrefixesAndFirstMatch()
        {
            // Two documents whose type starts with the asked prefix: the first one, without
            // revisions, wins.
            using (TestCloud.Serve(d =>
            {
                var docs = (JArray)d["Projects"][0]["Documents"];
                // CM4 is added first. Its type only starts with "FILE", its Lock has an empty
                // User, and it has no revisions. CM5 matches "FILE" exactly but comes later.
                docs.AddFirst(new JObject { ["Id"] = "CM4", ["Type"] = "FILE.DWG", ["Name"] = "C.dwg",
                    ["Lock"] = new JObject { ["User"] = new JObject() }, ["Revisions"] = new JArray() });
                docs.Add(new JObject { ["Id"] = "CM5", ["Type"] = "FILE", ["Name"] = "C.dwg" });
            }))
            {
                ProjectItemInfo item = CloudDocumentService.GetProjectItem("P1", "FILE", "C.dwg");
                Assert.Equal("CM4", item.Id);
                // No revisions gives a null Creator rather than an exception.
                Assert.Null(item.Creator);
            }
        }

        [Fact]
        public void Paging_LaterPagesKeepTheFilter()
        {
            // Drawing 5 is on line groups 7 and 30, not on 20 between them; one group a page.
            using (var cloud = TestCloud.Serve(d => ((JArray)PnId(d)["LineGroups"]).Add(new JObject { ["Id"] = "30", ["Drawings"] = new JArray("5") }), 1))
            {
                var groups = Get<GetPipeLineGroupsResponse>(AdWebServices.CreateGetPipeLineGroupsRequest("P1", "5")).PipeLineGroups;
                Assert.Equal(new[] { "7", "30" }, groups.Select(g => g.Id));
                // Two requests for the two matching groups, and no group 20. A later page that
                // lost the filter would return group 20 or need a third page.
                Assert.Equal(2, cloud.Requests.Count);
            }
        }

        [Fact]
        public void ErrorPaths_404AsAggregateException_HttpErrorsAndMissingObjects()
        {
            using (TestCloud.Start())
            {
                var e = Assert.Throws<AggregateException>(() => AdWebServices.CreateGetDocumentInfoRequest("P1", "CM9").GetResponse());
                // An unknown document fails through the OData client, with the 404 wrapped as the
                // inner WebRequestException.
                Assert.Equal(HttpStatusCode.NotFound, Assert.IsType<WebRequestException>(e.InnerException).Code);
                // This request goes through plain HTTP instead, and its 404 surfaces as
                // P360WebResponseException carrying the response.
                var http = Assert.Throws<P360WebResponseException>(() => new GetAllLineGroupsAndEndPartsRequest("P9").GetResponse());
                Assert.Equal(HttpStatusCode.NotFound, http.Response.StatusCode);
                Assert.Throws<AggregateException>(() => CloudDocumentService.GetProjectItem("P9", "FILE", "A.dwg"));

                var project = new ProjectInfo { Namespace = "ns-p1", Bucket = "bucket-p1" };
                var item = new ProjectItemInfo { Name = "Gone.dwg", A360Id = "urn:gone", ModifiedAt = DateTimeOffset.Now };
                string fname = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dwg");
                // The object is not in the bucket, so the download throws and leaves no file
                // behind.
                Assert.Throws<Exception>(() => CloudDocumentService.DownloadPlantItem(project, item, fname, true, true));
                Assert.False(File.Exists(fname));
            }
        }

        [Fact]
        public void HostClosing_NoRequestAndNullResults()
        {
            WithHost(new RecordingHost { Closing = true }, () =>
            {
                using (var cloud = TestCloud.Start())
                {
                    // While the host is closing, every call returns null and no request reaches
                    // the service.
                    Assert.Null(AdWebServices.CreateGetProjectsListRequest().GetResponse());
                    Assert.Null(P360OpenProjectDialogViewModel.OpenPnIdProject("P1", true));
                    Assert.Null(CloudDocumentService.GetProjectItem("P1", "FILE", "A.dwg"));
                    Assert.Empty(cloud.Requests);
                }
            });
        }
    }
}
