using System.ComponentModel;
using System.Linq;
using Autodesk.ProcessPower.P360.Data;
using PnIDModeler.Models;

namespace PnIDModeler.ViewModels
{
    /// <summary>
    /// One line group of a drawing.
    /// </summary>
    public class LineInfoViewModel : INotifyPropertyChanged
    {
        public LineInfoViewModel(PnIdLineGroup lineGroup, string drawingId)
        {
            LineGroup = lineGroup;
            DrawingId = drawingId;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public PnIdLineGroup LineGroup { get; private set; }

        public string LineId
        {
            get { return LineGroup.Id; }
        }

        public string LineTag
        {
            get
            {
                object tag;
                return LineGroup.Properties != null && LineGroup.Properties.TryGetValue("Tag", out tag) && tag != null ? tag.ToString() : string.Empty;
            }
        }

        /// <summary>
        /// The drawing whose line list holds this line.
        /// </summary>
        public string DrawingId { get; private set; }

        /// <summary>
        /// Share of the line group's parts that the host reports as mapped or ignored; 0 while
        /// its parts are not loaded or it has none.
        /// </summary>
        public double Progress
        {
            get
            {
                var context = PnIdModelerContext.getPnIdModelerContext();
                var parts = context == null ? null : context.getLineGroupPartList(LineId);
                if (parts == null || parts.Count == 0)
                    return 0;
                int done = parts.Count(p => p.MappingStatus != PartStatus.None && p.MappingStatus != PartStatus.NotMapped);
                return (double)done / parts.Count;
            }
        }

        public int ProgressByAngle
        {
            get { return (int)((Progress * 360) + 0.5); }
        }

        public void InvalidateView()
        {
            RaisePropertyChanged("Progress");
            RaisePropertyChanged("ProgressByAngle");
        }
    }
}
