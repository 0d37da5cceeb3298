// The example host: a plain IHostApp that keeps part statuses and the project association in
// memory, writes help and journal comments to the console, and whose licence check refuses.
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using PnIDModeler;
using PnIDModeler.ViewModels;

namespace Host
{
    /// <summary>
    /// Implements the host side of the add-in with fixed answers: the mapping calls record a status
    /// for each part id and refresh the current page, and the project switch stores whatever id and
    /// name it is given. Connection, match-status, additional-part and document-hash queries return
    /// constants.
    /// </summary>
    public class ExampleHostApp : IHostApp
    {
        /// <summary>
        /// Keyed by PartId alone, so rows that share a part id share one status; a part never set
        /// reads as NotMapped.
        /// </summary>
        private readonly Dictionary<string, PartStatus> _Statuses = new Dictionary<string, PartStatus>();
        /// <summary>
        /// Null until SwitchPnIDProject is called, and then returned as given by
        /// GetAssociatedPnIdProjectId.
        /// </summary>
        private string _ProjectId;
        private string _ProjectName;

        public bool IsAppClosing() { return false; }
        /// <summary>
        /// Index is ignored, so placing has the same effect as MapPart.
        /// </summary>
        public void PlacePart(PartInfoViewModel partInfo, int Index = 0) { SetStatus(partInfo, PartStatus.Mapped); }
        public void MapPart(PartInfoViewModel partInfo) { SetStatus(partInfo, PartStatus.Mapped); }
        public void ClearMap(PartInfoViewModel partInfo) { SetStatus(partInfo, PartStatus.NotMapped); }
        /// <summary>
        /// Un-ignoring resets to NotMapped even if the part was mapped before it was ignored.
        /// </summary>
        public void IgnorePart(PartInfoViewModel partInfo, bool bIgnore) { SetStatus(partInfo, bIgnore ? PartStatus.Ignore : PartStatus.NotMapped); }

        /// <summary>
        /// Keeps the part's new status, then has the pane re-read what it shows.
        /// </summary>
        private void SetStatus(PartInfoViewModel partInfo, PartStatus status)
        {
            _Statuses[partInfo.PartId] = status;
            // ClientApp.ModelerViewModel is set in ClientApp.Start, so every status change needs
            // Start to have run first.
            ClientApp.ModelerViewModel.CurrentPage.InvalidateView();
        }

        public PartStatus GetPartStatus(PartInfoViewModel partInfo)
        {
            PartStatus status;
            return _Statuses.TryGetValue(partInfo.PartId, out status) ? status : PartStatus.NotMapped;
        }

        public bool IsPartConnected(PartInfoViewModel partInfo) { return true; }
        public List<PnIdRevitPropertyMapping> GetPartMatchStatus(PartInfoViewModel partInfo) { return new List<PnIdRevitPropertyMapping>(); }

        public bool DoesPipePartContainAdditionalParts(PartInfoViewModel partInfo, int Index, out List<string> additionalPartNames)
        {
            additionalPartNames = new List<string>();
            return false;
        }

        public void ShowAdditionalPartsOfPipePart(PartInfoViewModel partInfo, int Index) { }
        public void ShowEndsOfDisconnectedPart(PartInfoViewModel partInfo, int Index) { }
        public int getAddinIdForUPI() { return 1; }
        public void ReportError(string mainInstruction, string mainContent = "") { Console.WriteLine("Error: " + mainInstruction + " " + mainContent); }
        public void UpdateInstanceMappingStorage(int docHash) { }
        /// <summary>
        /// A fixed value, so UpdateInstanceMappingStorage gets the same hash for every document.
        /// </summary>
        public int getCurrentRevitDocHashCode() { return 1; }

        public string GetAssociatedPnIdProjectId() { return _ProjectId; }

        /// <summary>
        /// Never refuses, so ClientApp.OpenProject always goes on to load the project in the
        /// background.
        /// </summary>
        public bool SwitchPnIDProject(string projectId, string projectName)
        {
            _ProjectId = projectId;
            _ProjectName = projectName;
            return true;
        }

        /// <summary>
        /// The flag is ignored; ClientApp.ShowOpenProjectDialog opens the chosen project itself,
        /// which calls back into SwitchPnIDProject.
        /// </summary>
        public void invokeOpenProjectDialog(bool bOpenAssociatedProject) { ClientApp.ShowOpenProjectDialog(); }
        public string GetAssociatedProjectName() { return _ProjectName; }
        public BitmapImage GetAssociatedProjectImage() { return null; }
        public void ResetEntitlement() { }

        /// <summary>
        /// The licence stand-in: it refuses, always.
        /// </summary>
        public bool HasEntitlement() { return false; }

        public bool IsDockableWindowVisible() { return true; }
        public void LaunchHelp(string productName, Guid helpPageGuid) { Console.WriteLine("Help: " + productName + " " + helpPageGuid); }
        public void LaunchRevitHelp(string contextId) { Console.WriteLine("Help: " + contextId); }
        public void PnidJournalComment(string callersName, string message) { Console.WriteLine(callersName + ": " + message); }
    }
}
