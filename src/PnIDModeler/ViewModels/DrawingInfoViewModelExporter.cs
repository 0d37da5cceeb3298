/*
 * Copies a drawing view model's name, id and both progress values into plain public fields at
 * construction. The result is a fixed snapshot that does not follow later changes.
 */
using PnIDModeler.Models;

namespace PnIDModeler.ViewModels
{
    public class DrawingInfoViewModelExporter
    {
        public string DrawingName;
        public string DrawingId;
        public int ProgressByAngle;
        public double Progress;
        private DrawingInfoViewModelExporter() { }
        public DrawingInfoViewModelExporter(DrawingInfoViewModel drawingInfoViewModel)
        {
            DrawingName = drawingInfoViewModel.DrawingName;
            DrawingId = drawingInfoViewModel.DrawingId;
            ProgressByAngle = drawingInfoViewModel.ProgressByAngle;
            Progress = drawingInfoViewModel.Progress;
        }

    }
}
