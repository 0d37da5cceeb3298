/*
 * Supplies the string names of a waypoint, a state and its attributes, and reports waypoints.
 * collectADPData wraps a state built by the caller in a waypoint named by pnIDWaypoint. It hands
 * that waypoint to mgMLFacade together with the add-in id from the host application.
 * getPartCategory turns a part's row type into a category label.
 */
using System.Xml.Serialization;
using MC3DotNetWrapper;
using PnIDModeler.ViewModels;

namespace PnIDModeler.Models
{
    public class PnIDWaypoint
    {
        // msg type name and content
        public static string pnIDWaypoint = "Rvt.Rvt.PnidModeling";

        public static string state_Generic = "Rvt.State.Generic";

        /// <summary>
        /// Attribute keys; the names ending in TS come as start and end pairs, for example
        /// att_downloadPnidDataStartTS with att_downloadPnidDataEndTS.
        /// </summary>
        public static string att_pnidProjectName = "Rvt.Attr.PnidProjectName";
        public static string att_revitProjectName = "Rvt.Attr.RevitProjectName";
        public static string att_pnidDrawingCount = "Rvt.Attr.DrawingCount";
        public static string att_pnidLineGroupCount = "Rvt.Attr.LineGroupCount";
        public static string att_pipeAccessoryCount = "Rvt.Attr.PipeAccessoryCount";
        public static string att_mechanicalEquipmentCount = "Rvt.Attr.MechanicalEquipmentCount";
        public static string att_reducerCount = "Rvt.Attr.ReducerCount";
        public static string att_placePartCommand = "Rvt.Attr.PlacePartCommand";
        public static string att_mapToExistingCommand = "Rvt.Attr.MapToExistingCommand";
        public static string att_clearMappingCommand = "Rvt.Attr.ClearMappingCommand";
        public static string att_ignorePartCommand = "Rvt.Attr.IgnorePartCommand";
        public static string att_settingDialogOpenTS = "Rvt.Attr.SettingDialogOpenTimeStamp";
        public static string att_settingDialogCloseTS = "Rvt.Attr.SettingDialogCloseTimeStamp";
        public static string att_downloadPnidDataStartTS = "Rvt.Attr.DownloadPnidDataStartTimeStamp";
        public static string att_downloadPnidDataEndTS = "Rvt.Attr.DownloadPnidDataEndTimeStamp";
        public static string att_downloadDrawingInfoStartTS = "Rvt.Attr.DownloadDrawingInfoStartTimeStamp";
        public static string att_downloadDrawingInfoEndTS = "Rvt.Attr.DownloadDrawingInfoEndTimeStamp";
        public static string att_transferProjectStandard = "Rvt.Attr.TransferProjectStandard";
        public static string att_objectMappingSetting = "Rvt.Attr.ObjectMappingSetting";
        public static string att_downloadPnidError = "Rvt.Attr.DownloadPnidError";
        public static string att_lmvError = "Rvt.Attr.LMVError";
        public static string att_drawingProgressStartTS = "Rvt.Attr.DrawingProgressStartTimeStamp";
        public static string att_drawingProgressEndTS = "Rvt.Attr.DrawingProgressEndTimeStamp";

        /// <summary>
        /// Builds a new waypoint on each call and attaches only the given state. ClientApp.HostApp
        /// is read on every call to supply the add-in id.
        /// </summary>
        public static void collectADPData(mgMLState st)
        {
            mgMLWaypoint wp = new mgMLWaypoint(pnIDWaypoint);
            wp.AddState(st);
            mgMLFacade.WaypointReached(wp, ClientApp.HostApp.getAddinIdForUPI());
        }

        /// <summary>
        /// Matches RowType exactly, so combined bits fall to the default: PipeLines | InlineAssets
        /// (3) yields Unknown. InlineAssets is reported as PipeAccessory, the only label that
        /// differs from its enum name.
        /// </summary>
        public static string getPartCategory(PartInfoViewModel partInfo)
        {
            switch (partInfo.RowType)
            {
                case PartRowType.PipeLines:
                    return "PipeLines";
                case PartRowType.InlineAssets:
                    return "PipeAccessory";
                case PartRowType.MechanicalEquipment:
                    return "MechanicalEquipment";
                case PartRowType.Reducer:
                    return "Reducer";
                default:
                    return "Unknown";
            }
        }
    }
}
