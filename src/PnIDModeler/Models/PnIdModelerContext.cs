using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.ProcessPower.P360.Data;
using Newtonsoft.Json.Linq;
using PnIDModeler.ViewModels;
using PnIDModeler.Web;

namespace PnIDModeler.Models
{
    /// <summary>
    /// The open project's selection and cache: its drawings, the line groups of each drawing, and
    /// for each loaded line group its branches (lines) with their start, inline and end parts.
    /// There is one context at a time, made when a project is opened.
    /// </summary>
    public class PnIdModelerContext
    {
        private static PnIdModelerContext s_context = null;

        private readonly Dictionary<PnIDKey, ObservableCollection<LineInfoViewModel>> m_lineInfoLists = new Dictionary<PnIDKey, ObservableCollection<LineInfoViewModel>>();
        private readonly Dictionary<PnIDKey, PartInfoViewModel> m_startParts = new Dictionary<PnIDKey, PartInfoViewModel>();
        private readonly Dictionary<PnIDKey, PartInfoViewModel> m_endParts = new Dictionary<PnIDKey, PartInfoViewModel>();
        private readonly Dictionary<PnIDKey, ObservableCollection<PartInfoViewModel>> m_inlinePartLists = new Dictionary<PnIDKey, ObservableCollection<PartInfoViewModel>>();
        // line group id -> the key of its first line, the branch shown when none is chosen
        private readonly Dictionary<string, PnIDKey> m_defaultBranches = new Dictionary<string, PnIDKey>();
        private JArray m_lineGroupPartIds;
        private string m_projectStandard;

        private PnIdModelerContext(ProjectInfo project)
        {
            SelectedProject = project;
        }

        public static PnIdModelerContext getPnIdModelerContext()
        {
            return s_context;
        }

        /// <summary>
        /// Replaces the current context with an empty one for the project.
        /// </summary>
        public static PnIdModelerContext createPnIdModelerContext(ProjectInfo project)
        {
            s_context = new PnIdModelerContext(project);
            return s_context;
        }

        public ProjectInfo SelectedProject { get; private set; }
        public DrawingInfoViewModel SelectedDrawing { get; set; }
        public LineInfoViewModel SelectedLineInfo { get; set; }
        public PnIDKey SelectedBranchID { get; set; }
        public PartInfoViewModel SelectedPart { get; set; }

        /// <summary>
        /// Lower-case class name to image path, from the project's substitution palettes; null
        /// when the project has none.
        /// </summary>
        public Dictionary<string, string> SubstitutionPalettesImages { get; private set; }

        /// <summary>
        /// Fills the missing levels above the most specific id of the key from the selection:
        /// the project always, the drawing for a line or part key, the line for a part key.
        /// </summary>
        public PnIDKey compositPartListKey(PnIDKey key)
        {
            var result = new PnIDKey(key);
            if (result.ProjectId == null && SelectedProject != null)
                result.ProjectId = SelectedProject.Id;
            if (result.DrawingId == null && (result.LineId != null || result.PartId != null))
            {
                if (SelectedLineInfo != null)
                    result.DrawingId = SelectedLineInfo.DrawingId;
                else if (SelectedDrawing != null)
                    result.DrawingId = SelectedDrawing.DrawingId;
            }
            if (result.LineId == null && result.PartId != null && SelectedLineInfo != null)
                result.LineId = SelectedLineInfo.LineId;
            return result;
        }

        /// <summary>
        /// The project's drawings; empty until loadDrawingInfoList.
        /// </summary>
        public ObservableCollection<DrawingInfoViewModel> DrawingInfoList { get; set; } = new ObservableCollection<DrawingInfoViewModel>();

        public void loadDrawingInfoList()
        {
            var response = AdWebServices.CreateGetDrawingsListRequest(SelectedProject.Id, SelectedProject.Namespace).GetResponse() as GetDrawingsListResponse;
            if (response != null)
                DrawingInfoList = new ObservableCollection<DrawingInfoViewModel>(response.DrawingsList.Select(r => new DrawingInfoViewModel(r)));
        }

        /// <summary>
        /// The line groups of the key's drawing, loaded on first use; null when they can't be had.
        /// </summary>
        public ObservableCollection<LineInfoViewModel> getLineInfoList(PnIDKey drawingKey)
        {
            var key = compositPartListKey(new PnIDKey(drawingKey.ProjectId, drawingKey.DrawingId, null, null));
            ObservableCollection<LineInfoViewModel> list;
            if (m_lineInfoLists.TryGetValue(key, out list))
                return list;
            try
            {
                var response = AdWebServices.CreateGetPipeLineGroupsRequest(key.ProjectId, key.DrawingId).GetResponse() as GetPipeLineGroupsResponse;
                if (response == null)
                    return null;
                list = new ObservableCollection<LineInfoViewModel>(response.PipeLineGroups.Select(g => new LineInfoViewModel(g, key.DrawingId)));
            }
            catch (Exception ex)
            {
                ClientApp.HostApp?.PnidJournalComment("getLineInfoList", ex.Message);
                return null;
            }
            m_lineInfoLists[key] = list;
            return list;
        }

        /// <summary>
        /// Loads the selected line group with its lines and parts; each line is a branch. A
        /// failed request surfaces as AggregateException.
        /// </summary>
        public void createPartListCache()
        {
            var line = SelectedLineInfo;
            if (line == null)
                return;
            var response = AdWebServices.CreateGetExpandedPipeLineGroupRequest(SelectedProject.Id, line.DrawingId, line.LineId).GetResponse() as GetExpandedPipeLineGroupResponse;
            if (response == null)
                return;
            var lines = response.LineGroup.Lines;
            for (int i = 0; i < lines.Count; i++)
            {
                // A line group is the same on each drawing it is drawn on: its branches are kept
                // without the drawing, so it is found from whichever drawing it is reached.
                var branchKey = new PnIDKey(SelectedProject.Id, null, line.LineId, null, lines[i].Id);
                if (i == 0)
                    m_defaultBranches[line.LineId] = branchKey;

                m_startParts[branchKey] = newEndRow(lines[i].StartParts.FirstOrDefault());
                m_endParts[branchKey] = newEndRow(lines[i].EndParts.FirstOrDefault());

                var inline = new ObservableCollection<PartInfoViewModel>();
                foreach (var part in lines[i].InlineParts)
                    inline.Add(new PartInfoViewModel(part, inline.Count(p => p.PartId == part.Id)));
                // The other lines of the group are listed under the first one as branch rows.
                if (i == 0)
                {
                    foreach (var branch in lines.Skip(1))
                        inline.Add(new PartInfoViewModel(branch) { IsBranch = true });
                }
                m_inlinePartLists[branchKey] = inline;
            }
        }

        /// <summary>
        /// A start or end row; a pipe line there belongs to another line group.
        /// </summary>
        private static PartInfoViewModel newEndRow(PnIdPart part)
        {
            if (part == null)
                return null;
            var row = new PartInfoViewModel(part);
            row.IsDiffLineGroup = row.RowType == PartRowType.PipeLines;
            return row;
        }

        /// <summary>
        /// A null key stands for the selected branch, or the selected line's first branch.
        /// </summary>
        private PnIDKey branchKeyOf(PnIDKey branchKey)
        {
            if (branchKey == null)
                branchKey = SelectedBranchID;
            if (branchKey == null && SelectedLineInfo != null)
                m_defaultBranches.TryGetValue(SelectedLineInfo.LineId, out branchKey);
            return branchKey == null ? null : new PnIDKey(branchKey) { DrawingId = null, PartId = null };
        }

        /// <summary>
        /// The branch's start part; the selected line group is loaded first when it is not yet.
        /// </summary>
        public PartInfoViewModel getStartPart(PnIDKey branchKey)
        {
            return getEndOfBranch(m_startParts, branchKey);
        }

        public PartInfoViewModel getEndPart(PnIDKey branchKey)
        {
            return getEndOfBranch(m_endParts, branchKey);
        }

        private PartInfoViewModel getEndOfBranch(Dictionary<PnIDKey, PartInfoViewModel> ends, PnIDKey branchKey)
        {
            PartInfoViewModel part = null;
            if (SelectedLineInfo != null && !m_defaultBranches.ContainsKey(SelectedLineInfo.LineId))
            {
                try
                {
                    createPartListCache();
                }
                catch (AggregateException)
                {
                    return null;
                }
            }
            var key = branchKeyOf(branchKey);
            if (key != null)
                ends.TryGetValue(key, out part);
            return part;
        }

        /// <summary>
        /// The inline rows of the branch, or null while its line group is not loaded.
        /// </summary>
        public ObservableCollection<PartInfoViewModel> getInlinePartList(PnIDKey branchKey)
        {
            ObservableCollection<PartInfoViewModel> list = null;
            var key = branchKeyOf(branchKey);
            if (key != null)
                m_inlinePartLists.TryGetValue(key, out list);
            return list;
        }

        /// <summary>
        /// Every part row of a loaded line group, start, inline and end, without branch rows;
        /// null while it is not loaded.
        /// </summary>
        public List<PartInfoViewModel> getLineGroupPartList(string lineGroupId)
        {
            if (!m_defaultBranches.ContainsKey(lineGroupId))
                return null;
            var parts = new List<PartInfoViewModel>();
            foreach (var pair in m_inlinePartLists.Where(p => p.Key.LineId == lineGroupId))
            {
                PartInfoViewModel part;
                if (m_startParts.TryGetValue(pair.Key, out part) && part != null)
                    parts.Add(part);
                parts.AddRange(pair.Value.Where(p => !p.IsBranch));
                if (m_endParts.TryGetValue(pair.Key, out part) && part != null)
                    parts.Add(part);
            }
            return parts;
        }

        /// <summary>
        /// The branch a pipe-line row leads to: a line of the selected line group, or a line of
        /// the line group that the project's part index lists it in, on the part's drawing.
        /// </summary>
        public PnIDKey getBranchKeyByPartInfo(PartInfoViewModel partInfo)
        {
            var line = SelectedLineInfo;
            if (line != null && m_inlinePartLists.Keys.Any(k => k.LineId == line.LineId && k.BranchId == partInfo.PartId))
                return new PnIDKey(SelectedProject.Id, line.DrawingId, line.LineId, null, partInfo.PartId);

            if (m_lineGroupPartIds == null)
            {
                var response = new GetAllLineGroupsAndEndPartsRequest(SelectedProject.Id).GetResponse() as GetAllLineGroupsAndEndPartsResponse;
                m_lineGroupPartIds = response == null ? new JArray() : JArray.Parse(response.JsonResult);
            }
            var lineGroup = m_lineGroupPartIds.FirstOrDefault(g => g["PartIds"].Values<string>().Contains(partInfo.PartId));
            if (lineGroup == null)
                return null;
            var links = partInfo.PartRow.EntityLinks;
            string drawingId = links != null && links.Count > 0 ? links[0].DrawingId.ToString() : line?.DrawingId;
            return new PnIDKey(SelectedProject.Id, drawingId, (string)lineGroup["LineGroupId"], null, partInfo.PartId);
        }

        /// <summary>
        /// The drawing standard the project uses (PIP, ISA, ISO ...), from its PnPProject table;
        /// empty when the project names none.
        /// </summary>
        public string getProjectStandard()
        {
            if (m_projectStandard == null)
            {
                m_projectStandard = string.Empty;
                try
                {
                    var response = new GetTableRowsRequest(SelectedProject.Id, "PnPProject").GetResponse() as GetTableRowsResponse;
                    object standard = null;
                    var row = response?.TableRowsList.FirstOrDefault(r => r.Properties.TryGetValue("Standard", out standard));
                    if (row != null && standard != null)
                        m_projectStandard = standard.ToString();
                }
                catch (Exception ex)
                {
                    ClientApp.HostApp?.PnidJournalComment("getProjectStandard", ex.Message);
                }
            }
            return m_projectStandard;
        }

        /// <summary>
        /// Fetches the project's SubstitutionPalettes.xml into the local folder and reads its
        /// class images. Each Substitution element names a ClassName and an Image path relative
        /// to the file. Without the file the images stay null.
        /// </summary>
        public void loadSubstitutionPalettes(string localFolder)
        {
            ProjectItemInfo item = CloudDocumentService.GetProjectItem(SelectedProject.Id, CloudDocumentService.FILEITEM, CloudDocumentService.SYMBOLFILENAME);
            if (item == null)
                return;
            string fileName = Path.Combine(localFolder, CloudDocumentService.SYMBOLFILENAME);
            CloudDocumentService.DownloadPlantItem(SelectedProject, item, fileName, true, true);
            var images = new Dictionary<string, string>();
            foreach (var element in XDocument.Load(fileName).Descendants("Substitution"))
            {
                string className = (string)element.Attribute("ClassName");
                string image = (string)element.Attribute("Image");
                if (!string.IsNullOrEmpty(className) && !string.IsNullOrEmpty(image))
                    images[className.ToLower()] = Path.Combine(localFolder, image);
            }
            SubstitutionPalettesImages = images;
        }
    }
}
