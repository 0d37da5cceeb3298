/*
 * Serves the drawing selection page from the shared PnIdModelerContext: DrawingsList reads the
 * context's drawings, while LineCollection and DrawingCollection are search sources built lazily
 * from them and cached until set to null. Navigation forward raises "MoveToNextScreen" only once a
 * drawing is selected, and InvalidateView pushes preview and progress notifications to each
 * drawing.
 */
using System.Collections.ObjectModel;
using System.Linq;
using PnIDModeler.Models;

namespace PnIDModeler.ViewModels
{
    /// <summary>
    /// The project's drawings as a list or as thumbnails, and the search over drawing names and
    /// line tags.
    /// </summary>
    public class DrawingSelectionViewModel : ModelingViewModel
    {
        public enum DrawListViewType
        {
            List,
            Thumbnail
        }

        private DrawListViewType _ListViewType = DrawListViewType.Thumbnail;
        private bool _IsSearching;
        private ObservableCollection<LineInfoViewModel> _LineCollection;
        private ObservableCollection<DrawingInfoViewModel> _DrawingCollection;

        public ObservableCollection<DrawingInfoViewModel> DrawingsList
        {
            get
            {
                var context = PnIdModelerContext.getPnIdModelerContext();
                // With no context open, each read returns a new empty collection, so nothing added
                // to it is kept.
                return context == null ? new ObservableCollection<DrawingInfoViewModel>() : context.DrawingInfoList;
            }
        }

        public DrawListViewType ListViewType
        {
            get { return _ListViewType; }
            set
            {
                _ListViewType = value;
                RaisePropertyChanged("ListViewType");
            }
        }

        public bool IsSearching
        {
            get { return _IsSearching; }
            set
            {
                _IsSearching = value;
                RaisePropertyChanged("IsSearching");
            }
        }

        /// <summary>
        /// Every line of every drawing, for the search; rebuilt on the next read after it is set
        /// to null.
        /// </summary>
        public ObservableCollection<LineInfoViewModel> LineCollection
        {
            get
            {
                // Built once from the drawings present at that read; drawings or lines added later
                // appear only after the property is set to null.
                if (_LineCollection == null)
                {
                    var context = PnIdModelerContext.getPnIdModelerContext();
                    _LineCollection = new ObservableCollection<LineInfoViewModel>();
                    if (context != null)
                    {
                        foreach (var drawing in DrawingsList)
                        {
                            // Drawings whose line list is null are skipped; drawings with 3 and 2
                            // lines give 5 entries, in drawing order.
                            var lines = context.getLineInfoList(PnIDKey.NewDrawingIdKey(drawing.DrawingId, context));
                            if (lines != null)
                                foreach (var line in lines)
                                    _LineCollection.Add(line);
                        }
                    }
                }
                // Without a context an empty collection is cached, not null, so later reads do not
                // retry until the property is reset.
                return _LineCollection;
            }
            set
            {
                // Setting null only clears the cache; the notification makes bindings read again,
                // which triggers the rebuild.
                _LineCollection = value;
                RaisePropertyChanged("LineCollection");
            }
        }

        /// <summary>
        /// The drawings again, for the search, so its filter leaves the drawing lists alone.
        /// </summary>
        public ObservableCollection<DrawingInfoViewModel> DrawingCollection
        {
            get
            {
                // A separate collection, so a search that removes entries from it leaves
                // DrawingsList unchanged.
                if (_DrawingCollection == null)
                    _DrawingCollection = new ObservableCollection<DrawingInfoViewModel>(DrawingsList);
                return _DrawingCollection;
            }
            set
            {
                _DrawingCollection = value;
                RaisePropertyChanged("DrawingCollection");
            }
        }

        public override void MoveToNextScreen(object obj)
        {
            // Without a selected drawing in the context, the request is dropped.
            if (SelectedDrawing != null)
                RaisePropertyChanged("MoveToNextScreen");
        }

        public override void MoveToHomeScreen(object obj)
        {
        }

        public override void MoveToLinesScreen(object obj)
        {
        }

        /// <summary>
        /// Refreshes the drawings' previews and progress, e.g. when thumbnails arrive.
        /// </summary>
        public override void InvalidateView()
        {
            // ToList takes a snapshot, so a handler that changes the list while notifications run
            // cannot break the loop.
            foreach (var drawing in DrawingsList.ToList())
            {
                drawing.RaisePropertyChanged("ThumbnailImage");
                drawing.RaisePropertyChanged("Progress");
                drawing.RaisePropertyChanged("ProgressByAngle");
            }
        }
    }
}
