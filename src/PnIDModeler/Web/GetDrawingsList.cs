/*
 * Fetches every row of the PnPDrawings table in a project's PnID dataset whose PnPType property is
 * "DWG", following OData next-page links until every page has been collected. The first row is
 * enriched on the calling thread with its version URN and a 200×200 PNG thumbnail. The remaining
 * rows are enriched on a background task, which asks the drawing-selection view to refresh after
 * each row. The response carries the same Row objects, so rows after the first may gain their Urn
 * and ThumbnailBitmap properties only after the response has been returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Autodesk.ProcessPower.P360;
using Autodesk.ProcessPower.P360.Data;
using Simple.OData.Client;
using System.Windows.Media.Imaging;

namespace PnIDModeler.Web
{
    public class GetDrawingsListRequest : P360Request
    {
        public GetDrawingsListRequest(string projectId, string projectNamespace)
        {
            this.ProjectId = projectId;
            this.ProjectNamespace = projectNamespace;
        }

        public string ProjectId { get; set; }
        public string ProjectNamespace { get; set; }

        /// <summary>
        /// Blocks the caller until all pages have arrived and the first row is enriched, then
        /// returns without waiting for the background enrichment of the other rows.
        /// </summary>
        public override P360Response GetResponseImpl()
        {
            // One annotations object is shared by every page query, and FindEntriesAsync fills in
            // its NextPageLink, which drives the paging loop below.
            ODataFeedAnnotations annot = new ODataFeedAnnotations();
            IEnumerable<Row> rows = Task.Run<IEnumerable<Row>>(() =>
                 P360SimpleODataClient.Instance.For<ProjectInfo>("Projects").Key(ProjectId)
                .NavigateTo<DataSetInfo>(p => p.DataSets)
                .Key("PnID")
                .NavigateTo<Table>(p => p.Tables)
                .Key("PnPDrawings")
                .NavigateTo<Row>(p => p.Rows)
                .Filter(p => p.Properties["PnPType"] == "DWG")
                .WithProperties(p => p.Properties)
                .FindEntriesAsync(annot)
                ).Result;
            List<Row> rowslist = new List<Row>(rows);

            // Each follow-up query starts from the previous page's link and updates the same
            // annot, so the loop ends when the server returns a page with no further link.
            while (annot.NextPageLink != null)
            {
                rows = Task.Run<IEnumerable<Row>>(() =>
                            P360SimpleODataClient.Instance.For<ProjectInfo>("Projects").Key(ProjectId)
                           .NavigateTo<DataSetInfo>(p => p.DataSets)
                           .Key("PnID")
                           .NavigateTo<Table>(p => p.Tables)
                           .Key("PnPDrawings")
                           .NavigateTo<Row>(p => p.Rows)
                           .Filter(p => p.Properties["PnPType"] == "DWG")
                           .WithProperties(p => p.Properties)
                           .FindEntriesAsync(annot.NextPageLink, annot)).Result;
                rowslist.AddRange(rows);
            }
            // With no matching drawings nothing is enriched, and an empty list is returned.
            if(rowslist.Count > 0)
            {
                List<Row> drawinglist = new List<Row>();
                // For example, with 5 rows, row 0 is enriched now, and rows 1 to 4 go to the
                // background task.
                drawinglist.Add(rowslist[0]);
                UpdateDrawingsList(drawinglist, false);
                List<Row> restlist = new List<Row>();
                // The copy holds the same Row objects as rowslist, so properties added in the
                // background show up in the returned list.
                restlist.AddRange(rowslist);
                restlist.RemoveAt(0);
                UpdateDrawingsListAsync(restlist);
            }



            return new GetDrawingsListResponse { DrawingsList = rowslist };
        }

        private void UpdateDrawingsListAsync(List<Row> drawings)
        {
            Task.Run(() =>
            {
                UpdateDrawingsList(drawings, true);
            });
        }

        /// <summary>
        /// Adds "Urn" and "ThumbnailBitmap" to each row's Properties, one row at a time; any
        /// exception for a row is swallowed, and the loop moves on to the next row.
        /// </summary>
        private void UpdateDrawingsList(List<Row> drawings, bool updateView = false)
        {
            if(drawings == null || drawings.Count <= 0)
            {
                return;
            }
            List<Row> dwgList = new List<Row>();
            foreach(Row drawing in drawings)
            {
                try
                {
                    // If the row lacks CloudMasterId, or the document lookup fails, the catch
                    // skips both added properties for this row.
                    string cloudMasterId = drawing.Properties["CloudMasterId"].ToString();
                    string drawingUrn = (AdWebServices.CreateGetDocumentInfoRequest(ProjectId, cloudMasterId).GetResponse() as GetDocumentInfoResponse).DocumentInfo.VersionUrn;
                    drawing.Properties.Add("Urn", drawingUrn);

                    // GetThumbnailBitmap returns null on failure, and that null is still stored
                    // under "ThumbnailBitmap".
                    BitmapSource b = GetThumbnailBitmap(drawingUrn, ProjectNamespace);
                    drawing.Properties.Add("ThumbnailBitmap", b);
                    
                }
                catch (Exception)
                {
                }
                dwgList.Add(drawing);
                // Only the background pass asks the view to refresh; the first row is enriched
                // before the response exists.
                if (updateView)
                {
                    System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(() => {
                        var dvm = ClientApp.ModelerViewModel.CurrentPage as PnIDModeler.ViewModels.DrawingSelectionViewModel;
                        if (dvm != null)
                        {
                            dvm.InvalidateView();
                        }  
                    });
                }
            }
        }
        private BitmapSource GetThumbnailBitmap(string dwgurn, string prjNamespace)
        {
            try
            {
                // The URN is base64-encoded into the path, and the width and height query values
                // are each fixed at 200.
                var requestUrl = new Uri(ProjectsService.Instance.DerivativesHost + "/thumbnails/" + Utils.ToSafeBase64String(dwgurn) + "?width=" + 200 + "&height=" + 200);
                // The signature covers only the unescaped scheme, host and path, not the width and
                // height query.
                var authorizationHeader = AdWebServices.CreateSignature(Uri.UnescapeDataString(requestUrl.GetLeftPart(UriPartial.Path)), null);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(requestUrl);
                request.Method = "GET";
                request.Headers.Add("Authorization", authorizationHeader);
                request.Headers.Add("x-ads-acm-check-groups", "true");
                request.Headers.Add("x-ads-acm-namespace", prjNamespace);

                using (WebResponse response = request.GetResponse())
                {
                    // OnLoad decodes the whole stream at once, so the frame stays usable after the
                    // response is disposed.
                    var imagedecoder = new PngBitmapDecoder(response.GetResponseStream(), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);

                    var frame0 = imagedecoder.Frames.First();
                    // Freezing makes the bitmap usable from threads other than the one that
                    // decoded it, such as the background enrichment task.
                    frame0.Freeze();
                    return frame0;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }
    }

    public class GetDrawingsListResponse : P360Response
    {
        public List<Row> DrawingsList { get; internal set; }
    }
}
