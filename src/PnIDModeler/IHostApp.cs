/*
 * Defines what a host application must provide to the PnID modeling UI: acting on parts, reporting
 * their status, switching the associated PnID project, entitlement checks, help and journal
 * logging. Enums alongside classify part rows, comparison modes and part status.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using PnIDModeler.ViewModels;

namespace PnIDModeler
{
    public interface IHostApp
    {
        bool IsAppClosing();
        void PlacePart(PartInfoViewModel partInfo, int Index = 0);
        void MapPart(PartInfoViewModel partInfo);
        void ClearMap(PartInfoViewModel partInfo);
        void IgnorePart(PartInfoViewModel partInfo, bool bIgnore);
        PartStatus GetPartStatus(PartInfoViewModel partInfo);
        bool IsPartConnected(PartInfoViewModel partInfo);
        List<PnIdRevitPropertyMapping> GetPartMatchStatus(PartInfoViewModel partInfo);
        /// <summary>
        /// Returns whether extra parts exist and fills additionalPartNames through the out
        /// parameter, which an implementation must assign on every path.
        /// </summary>
        bool DoesPipePartContainAdditionalParts(PartInfoViewModel partInfo, int Index, out List<string> additionalPartNames);
        void ShowAdditionalPartsOfPipePart(PartInfoViewModel partInfo, int Index);
        void ShowEndsOfDisconnectedPart(PartInfoViewModel partInfo, int Index);
        
        /// <summary>
        /// PnIDWaypoint.collectADPData passes this value as the add-in id when it reports a
        /// waypoint.
        /// </summary>
        int getAddinIdForUPI();

        void ReportError(string mainInstruction, string mainContent = "");
        void UpdateInstanceMappingStorage(int docHash);
        int getCurrentRevitDocHashCode();

        // Project
        string GetAssociatedPnIdProjectId();
        bool SwitchPnIDProject(string projectId, string projectName);
        void invokeOpenProjectDialog(bool bOpenAssociatedProject);
        string GetAssociatedProjectName();
        BitmapImage GetAssociatedProjectImage();

        void ResetEntitlement();
        bool HasEntitlement();
        bool IsDockableWindowVisible();

        void LaunchHelp(string productName, Guid helpPageGuid);
        void LaunchRevitHelp(string contextId);
        void PnidJournalComment(string callersName, string message);
    }

    /// <summary>
    /// Each named value is a distinct bit (1, 2, 4, 8) and Unknown is zero, so values can be OR-ed;
    /// for example, PipeLines | Reducer is 9.
    /// </summary>
    public enum PartRowType
    {
        Unknown = 0,
        PipeLines = 0x01,
        InlineAssets = 0x02,
        MechanicalEquipment = 0x04,
        Reducer = 0x8
    }

    // Compare Mode define how does Revit parameter value would compare to user defined value in P&ID
    public enum CompareType
    {
        Equals,     // Exact Match
        Contains,   // Contain
        StartsWith, // Starts from
    }

    public enum PartStatus
    {
        /// <summary>
        /// None is -1, below the 0 to 3 range that the other statuses use.
        /// </summary>
        None = -1,
        Ignore = 0,
        NotMapped = 1,
        Mapped = 2,
        MappedWithIssues = 3
    }
}
