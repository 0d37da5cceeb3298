/*
 * TestCloud starts a CloudServer on the sample data file next to the test assembly, either as
 * shipped or as a temporary copy that a test has edited first. RecordingHost is the IHostApp the
 * tests hand to ClientApp: each call it receives becomes a string in Calls, and its answers come
 * from public fields the tests fill in, such as Statuses, AdditionalParts, the associated project
 * and AddinId.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;
using CloudService;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PnIDModeler.ViewModels;

namespace PnIDModeler.Tests
{
    /// <summary>
    /// The cloud stand-in on the address the shipped PnPCloudConfig.json names, serving its sample
    /// data file, as it is or edited by a test.
    /// </summary>
    public static class TestCloud
    {
        public static string TestFile(string name)
        {
            // The path is resolved beside the test assembly, so it does not depend on the working
            // directory.
            return Path.Combine(Path.GetDirectoryName(typeof(TestCloud).Assembly.Location), name);
        }

        public static CloudServer Start(int pageSize = 50)
        {
            // pageSize is handed to the server unchanged and defaults to 50.
            return CloudServer.Start(TestFile("data.json"), "http://127.0.0.1:5360/", pageSize);
        }

        /// <summary>Starts the stand-in on a copy of the sample data that change has edited.</summary>
        public static CloudServer Serve(Action<JObject> change, int pageSize = 50)
        {
            JObject data;
            // DateParseHandling.None keeps date-like values as plain strings, so writing the
            // edited copy back does not change their text.
            using (var reader = new JsonTextReader(File.OpenText(TestFile("data.json"))) { DateParseHandling = DateParseHandling.None })
                data = JObject.Load(reader);
            // The edit is applied to the loaded tree in place, before the copy is written.
            change(data);
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, data.ToString());
                return CloudServer.Start(file, "http://127.0.0.1:5360/", pageSize);
            }
            finally
            {
                // The temporary copy exists only for the duration of CloudServer.Start; the
                // finally block deletes it whether Start returns or throws.
                File.Delete(file);
            }
        }
    }

    /// <summary>
    /// The tests' host: it records what the add-in asks of it and answers from its fields; its
    /// licence check refuses.
    /// </summary>
    public class RecordingHost : IHostApp
    {
        /// <summary>
        /// Each entry has the form "Call partId detail", for example "PlacePart 14 0" or
        /// "IgnorePart 12 False".
        /// </summary>
        public readonly List<string> Calls = new List<string>();
        public readonly List<string> JournalComments = new List<string>();
        /// <summary>
        /// Parts missing from this dictionary report NotMapped.
        /// </summary>
        public readonly Dictionary<string, PartStatus> Statuses = new Dictionary<string, PartStatus>();
        /// <summary>
        /// Having an entry is what makes a pipe part report extra parts, and the stored list itself
        /// is handed out.
        /// </summary>
        public readonly Dictionary<string, List<string>> AdditionalParts = new Dictionary<string, List<string>>();
        public string AssociatedProjectId;
        public string AssociatedProjectName;
        public bool Closing;
        /// <summary>
        /// getAddinIdForUPI returns this value, so tests can set it to check which id a waypoint
        /// carries.
        /// </summary>
        public int AddinId = 42;

        private void Record(string call, PartInfoViewModel partInfo, object detail = null)
        {
            // The detail is left out when it is null, so MapPart records only "MapPart" and the
            // id.
            Calls.Add(call + " " + partInfo.PartId + (detail == null ? "" : " " + detail));
        }

        public bool IsAppClosing() { return Closing; }
        public void PlacePart(PartInfoViewModel partInfo, int Index = 0) { Record("PlacePart", partInfo, Index); }
        public void MapPart(PartInfoViewModel partInfo) { Record("MapPart", partInfo); }
        public void ClearMap(PartInfoViewModel partInfo) { Record("ClearMap", partInfo); }
        public void IgnorePart(PartInfoViewModel partInfo, bool bIgnore) { Record("IgnorePart", partInfo, bIgnore); }

        public PartStatus GetPartStatus(PartInfoViewModel partInfo)
        {
            PartStatus status;
            return Statuses.TryGetValue(partInfo.PartId, out status) ? status : PartStatus.NotMapped;
        }

        public bool IsPartConnected(PartInfoViewModel partInfo) { return true; }
        public List<PnIdRevitPropertyMapping> GetPartMatchStatus(PartInfoViewModel partInfo) { return new List<PnIdRevitPropertyMapping>(); }

        public bool DoesPipePartContainAdditionalParts(PartInfoViewModel partInfo, int Index, out List<string> additionalPartNames)
        {
            // With no entry, TryGetValue returns false and sets the out list to null.
            return AdditionalParts.TryGetValue(partInfo.PartId, out additionalPartNames);
        }

        public void ShowAdditionalPartsOfPipePart(PartInfoViewModel partInfo, int Index) { Record("ShowAdditionalParts", partInfo, Index); }
        public void ShowEndsOfDisconnectedPart(PartInfoViewModel partInfo, int Index) { Record("ShowEnds", partInfo, Index); }
        public int getAddinIdForUPI() { return AddinId; }
        /// <summary>
        /// Only the main instruction is recorded; mainContent is dropped.
        /// </summary>
        public void ReportError(string mainInstruction, string mainContent = "") { Calls.Add("ReportError " + mainInstruction); }
        public void UpdateInstanceMappingStorage(int docHash) { }
        public int getCurrentRevitDocHashCode() { return 1; }
        public string GetAssociatedPnIdProjectId() { return AssociatedProjectId; }

        /// <summary>
        /// Accepts any project, and stores the id and name so that GetAssociatedPnIdProjectId and
        /// GetAssociatedProjectName return them afterwards.
        /// </summary>
        public bool SwitchPnIDProject(string projectId, string projectName)
        {
            Calls.Add("SwitchPnIDProject " + projectId);
            AssociatedProjectId = projectId;
            AssociatedProjectName = projectName;
            return true;
        }

        /// <summary>
        /// The bool is formatted as "True" or "False".
        /// </summary>
        public void invokeOpenProjectDialog(bool bOpenAssociatedProject) { Calls.Add("invokeOpenProjectDialog " + bOpenAssociatedProject); }
        public string GetAssociatedProjectName() { return AssociatedProjectName; }
        public BitmapImage GetAssociatedProjectImage() { return null; }
        public void ResetEntitlement() { }
        /// <summary>
        /// The licence check refuses, always.
        /// </summary>
        public bool HasEntitlement() { Calls.Add("HasEntitlement"); return false; }
        public bool IsDockableWindowVisible() { return true; }
        public void LaunchHelp(string productName, Guid helpPageGuid) { Calls.Add("LaunchHelp " + productName); }
        public void LaunchRevitHelp(string contextId) { Calls.Add("LaunchRevitHelp " + contextId); }
        /// <summary>
        /// Journal comments go to their own list, so they never appear among the Calls the tests
        /// compare.
        /// </summary>
        public void PnidJournalComment(string callersName, string message) { JournalComments.Add(callersName + ": " + message); }
    }
}
