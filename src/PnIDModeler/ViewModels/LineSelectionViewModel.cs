using System.Collections.ObjectModel;
using PnIDModeler.Models;

namespace PnIDModeler.ViewModels
{
    /// <summary>
    /// The lines of the displayed drawing. Choosing one raises "SelectedLine"; Next raises
    /// "MoveToNextScreen" for the parts list.
    /// </summary>
    public class LineSelectionViewModel : ModelingViewModel
    {
        private ObservableCollection<LineInfoViewModel> _LineCollection;

        /// <summary>
        /// Rebuilt from the drawing the viewer displays (the selected one before the viewer shows
        /// any) on the next read after it is set to null.
        /// </summary>
        public ObservableCollection<LineInfoViewModel> LineCollection
        {
            get
            {
                if (_LineCollection == null)
                {
                    var context = PnIdModelerContext.getPnIdModelerContext();
                    var drawing = ((ViewerPanelViewModel)ClientApp.ModelerViewModel?.Pages[1])?.DisplayedDrawing ?? SelectedDrawing;
                    if (context != null && drawing != null)
                        _LineCollection = context.getLineInfoList(PnIDKey.NewDrawingIdKey(drawing.DrawingId, context));
                }
                return _LineCollection ?? new ObservableCollection<LineInfoViewModel>();
            }
            set
            {
                _LineCollection = value;
                RaisePropertyChanged("LineCollection");
            }
        }

        public LineInfoViewModel SelectedLine
        {
            get { return PnIdModelerContext.getPnIdModelerContext()?.SelectedLineInfo; }
            set
            {
                var context = PnIdModelerContext.getPnIdModelerContext();
                if (context == null)
                    return;
                context.SelectedLineInfo = value;
                RaisePropertyChanged("SelectedLine");
            }
        }

        public override void MoveToNextScreen(object obj)
        {
            if (SelectedLine != null)
                RaisePropertyChanged("MoveToNextScreen");
        }

        public override void MoveToHomeScreen(object obj)
        {
            RaisePropertyChanged("MoveToHomeScreen");
        }

        public override void MoveToLinesScreen(object obj)
        {
        }

        public override void InvalidateView()
        {
            foreach (var line in LineCollection)
                line.InvalidateView();
        }
    }
}
