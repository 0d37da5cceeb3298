/*
 * Presents one drawing row from the plant data service to WPF bindings. It reads the row's
 * property map for path, name, viewer links, thumbnail and cloud id, and asks the shared modeler
 * context for the drawing's line list to build search results and progress. Nothing is cached:
 * every getter reads the row or the context again on each call. The row is set once in the
 * constructor, and the setter raises change notifications for the properties that depend on it.
 */
using Autodesk.Plant.Projects.Client;
using Autodesk.ProcessPower.P360.Data;
using PnIDModeler.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Web;
using System.Windows.Media.Imaging;

namespace PnIDModeler.ViewModels
{
    public class DrawingInfoViewModel: INotifyPropertyChanged
    {
        /// <summary>
        /// Backing row for every drawing property. It is assigned only through the DWGRow setter.
        /// </summary>
        Row _DWGRow;

        private Row DWGRow
        {
            get { return _DWGRow; }
            // When this runs from the constructor, no handler can be attached yet, so these
            // notifications reach no one.
            set
            {
                _DWGRow = value;
                RaisePropertyChanged("DrawingPath");
                RaisePropertyChanged("DrawingName");
                RaisePropertyChanged("ViewURL");
            }
        }

        //full drawing path
        public string DrawingPath
        {
            get { return DWGRow.Properties["Path"] as string; }
        }
        //drawing name without the extension
        public string DrawingName
        {
            // Removes only the last extension: "P-101.dwg" becomes "P-101", "A.B.dwg" becomes
            // "A.B", and a name without a dot is returned unchanged.
            get
            {
                string drawingName = DWGRow.Properties["Dwg Name"] as string;
                int extensionIndex = drawingName.LastIndexOf('.');
                if (extensionIndex < 0)
                    return drawingName;
                return drawingName.Remove(extensionIndex, drawingName.Length - extensionIndex);
            }
        }

        public string DrawingId
        {
            get
            {
                return DWGRow.Id;
            }
        }

        public long DrawingSequence { get; set; }

        public ObservableCollection<LineInfoViewModel> SearchedLineList
        {
            // Looks up the lines for this drawing under the selected project. When the context has
            // none, a new empty collection is returned, and that collection is not stored
            // anywhere.
            get
            {
                var context = PnIdModelerContext.getPnIdModelerContext();
                PnIDKey drawingKey = new PnIDKey(context.SelectedProject.Id, DrawingId, null, null, null);
                var list = context.getLineInfoList(drawingKey);
                if (list != null)
                    return list;
                return new ObservableCollection<LineInfoViewModel>();
            }
        }
        public string ViewerURN
        {
            get
            {
                if (DWGRow.Properties.ContainsKey("Urn") && DWGRow.Properties["Urn"] != null)
                {
#pragma warning disable CS0618 // Type or member is obsolete
                    // Uses the URL-safe Base64 helper, while ViewURL below uses standard Base64,
                    // escaped for its query string.
                    return Utils.ToSafeBase64String(DWGRow.Properties["Urn"] as string);
#pragma warning restore CS0618 // Type or member is obsolete
                }

                return string.Empty;
            }
        }
        public string ViewURL
        {
            get
            {
                if (DWGRow.Properties.ContainsKey("Urn") && DWGRow.Properties["Urn"] != null)
                {
                    string urn = DWGRow.Properties["Urn"] as string;
                    // The URN is Base64-encoded from its UTF-8 bytes and then URL-encoded, because
                    // Base64 output can contain '+', '/' and '=' characters that would break the
                    // query string.
                    urn = HttpUtility.UrlEncode(Convert.ToBase64String(Encoding.UTF8.GetBytes(urn)));
                    // GetAccessToken(false) is tried first, and GetAccessToken(true) is called
                    // only when that returns null or empty.
                    string accessToken = AdWebServices.GetAccessToken(false );
                    if (string.IsNullOrEmpty(accessToken))
                        accessToken = AdWebServices.GetAccessToken(true);
                    string viewUrl = string.Format("{0}Views/RevitPlugIn_BasicViewer.aspx?document={1}&accessToken={2}",
                        PnIDModeler.Web.ProjectsService.Instance.P360APIRoot,
                        urn,
                        accessToken);
                    return viewUrl;
                }
                else
                {
                    // A row without a URN gets this fixed string instead of a viewer address.
                    return (@"www.vendor.example");
                }
            }
        }

        public string AccessToken
        {
            get
            {
                // Always calls GetAccessToken(true) and returns the token URL-decoded, unlike
                // ViewURL, which embeds the token as received.
                string accessToken = AdWebServices.GetAccessToken(true);
                return HttpUtility.UrlDecode(accessToken);
            }
        }

        public BitmapSource ThumbnailImage
        {
            get
            {
                if (DWGRow.Properties.ContainsKey("ThumbnailBitmap") && DWGRow.Properties["ThumbnailBitmap"] != null)
                {
                    return DWGRow.Properties["ThumbnailBitmap"] as BitmapSource;
                }
                else
                {
                    return null;
                }
            }
        }

        public string ThumbnailImageString
        {
            // Re-encodes the thumbnail as JPEG and returns it as Base64. Any failure, including a
            // missing thumbnail making Clone throw, is swallowed and yields an empty string.
            get
            {
                string thumbnailImageString = string.Empty;
                try
                {
                    JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                    MemoryStream memoryStream = new MemoryStream();
                    encoder.Frames.Add(BitmapFrame.Create(ThumbnailImage.Clone()));
                    encoder.Save(memoryStream);
                    memoryStream.Position = 0;
                    byte[] bytes = new byte[memoryStream.Length];
                    memoryStream.Position = 0;
                    memoryStream.Read(bytes, 0, (int)memoryStream.Length);
                    memoryStream.Close();
                    thumbnailImageString = Convert.ToBase64String(bytes);
                }
                catch { }

                return thumbnailImageString;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public DrawingInfoViewModel(Row dwgRow)
        {
            DWGRow = dwgRow;
        }

        public int ProgressByAngle
        {
            get
            {
                // Maps progress from 0..1 onto degrees, rounding half up: 0.25 gives 90.5, which
                // becomes 90, and 0.999 gives 360.14, which becomes 360.
                return (int)((Progress * 360) + 0.5);
            }
        }

        public double Progress
        {
            // Returns the mean of the lines' Progress values. A missing context or line list
            // counts as 0, and a drawing with no lines counts as fully done (1).
            get
            {
                var context = PnIdModelerContext.getPnIdModelerContext();
                if (context == null) return 0.0;
                var drawingKey = PnIDKey.NewDrawingIdKey(DrawingId, null);
                ObservableCollection<LineInfoViewModel> lineInfoList = context.getLineInfoList(drawingKey);
                if (lineInfoList == null) return 0;
                if (lineInfoList.Count == 0) return 1;
                double totalProgress = 0;
                foreach (var lineInfoViewModel in lineInfoList)
                {
                    totalProgress += lineInfoViewModel.Progress;
                }

                return totalProgress / lineInfoList.Count;
            }
        }
        public string DrawingCloudMasterId
        {
            get
            {
                // Uses ToString rather than a cast, so a non-string value is still returned as
                // text.
                if (DWGRow.Properties.ContainsKey("CloudMasterId") && DWGRow.Properties["CloudMasterId"] != null)
                {
                    return DWGRow.Properties["CloudMasterId"].ToString();
                }

                return string.Empty;
            }

        }
    }        
    
}
