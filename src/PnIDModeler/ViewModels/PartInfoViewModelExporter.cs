/*
 * Copies a part row's identifying values and mapping status into plain fields at construction, so
 * the copy no longer follows the row.
 */
namespace PnIDModeler.ViewModels
{
    /// <summary>
    /// Snapshot of a part row's values in public fields, like DrawingInfoViewModelExporter.
    /// </summary>
    public class PartInfoViewModelExporter
    {
        public string PartId;
        public string PartTag;
        public string PartType;
        public string ClassName;
        public PartStatus MappingStatus;

        public PartInfoViewModelExporter(PartInfoViewModel partInfoViewModel)
        {
            PartId = partInfoViewModel.PartId;
            PartTag = partInfoViewModel.PartTag;
            PartType = partInfoViewModel.PartType;
            ClassName = partInfoViewModel.ClassName;
            // Read from the host once; None when no host is set.
            MappingStatus = partInfoViewModel.MappingStatus;
        }
    }
}
