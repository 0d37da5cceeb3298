/*
 * These tests drive the modeler's screens on the sample data that TestCloud serves: from drawing
 * selection to the viewer's line panel, then to the parts list, and back again. Each test starts
 * the server in a using block and calls Open, which starts ClientApp with a RecordingHost, builds
 * the modeler context for project P1 and shows the drawing page. The screens share state through
 * ClientApp.ModelerViewModel and the current PnIdModelerContext, so selections made on one page
 * show up on the others. Host calls are checked as the strings that RecordingHost records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Web;
using Autodesk.ProcessPower.P360.Data;
using PnIDModeler.Models;
using PnIDModeler.ViewModels;
using PnIDModeler.Web;
using Xunit;

namespace PnIDModeler.Tests
{
    /// <summary>
    /// The modeler's screens on the sample project: drawings A (5) and B (6); line group 7 with
    /// lines 8 (tank 100, valves 14 and 12, reducer 15) and 9 (reducer 15, valve 16, line 21 of
    /// group 20); line group 20 with line 21 (line 9, valve 22, pump 101).
    /// </summary>
    public class ScreenTests
    {
        /// <summary>
        /// Opens the sample project with its two drawings. GetDrawingsListRequest refreshes the page
        /// through WPF's Dispatcher, which Mono lacks, so the drawing rows are the test's own.
        /// </summary>
        private RecordingHost Open()
        {
            var host = new RecordingHost();
            ClientApp.Start(host);
            // The project comes from the running server, so Open only works inside a
            // TestCloud.Start block.
            var project = ((GetProjectInfoResponse)AdWebServices.CreateGetProjectInfoRequest("P1").GetResponse()).Project;
            // createPnIdModelerContext makes this context the one that getPnIdModelerContext
            // returns later to the screens and tests.
            var context = PnIdModelerContext.createPnIdModelerContext(project);
            context.DrawingInfoList = new ObservableCollection<DrawingInfoViewModel> { NewDrawing("5", "A.dwg"), NewDrawing("6", "B.dwg") };
            // The drawing page must be current before any test selects a drawing and moves to the
            // next screen.
            ClientApp.ModelerViewModel.CurrentPage = Drawings;
            return host;
        }

        private static DrawingInfoViewModel NewDrawing(string id, string name)
        {
            var row = new Row { Id = id };
            row.Properties["Dwg Name"] = name;
            // The Urn property becomes the drawing's ViewerURN, which the viewer later receives as
            // NewUrn.
            row.Properties["Urn"] = "urn:" + name;
            return new DrawingInfoViewModel(row);
        }

        /// <summary>
        /// These casts fix the page and panel order the tests depend on: page 0 lists drawings,
        /// page 1 is the viewer, and the viewer's panels 0 and 1 hold the lines and the parts.
        /// </summary>
        private static DrawingSelectionViewModel Drawings { get { return (DrawingSelectionViewModel)ClientApp.ModelerViewModel.Pages[0]; } }
        private static ViewerPanelViewModel Viewer { get { return (ViewerPanelViewModel)ClientApp.ModelerViewModel.Pages[1]; } }
        private static LineSelectionViewModel Lines { get { return (LineSelectionViewModel)Viewer.Panels[0]; } }
        private static PartsListViewModel Parts { get { return (PartsListViewModel)Viewer.Panels[1]; } }

        private static DrawingInfoViewModel Drawing(string id)
        {
            // Single throws if the id is missing or repeated.
            return Drawings.DrawingsList.Single(d => d.DrawingId == id);
        }

        /// <summary>Shows the drawing in the viewer and opens the parts list of a line group.</summary>
        private static void OpenLine(string drawingId, string lineGroupId)
        {
            // The drawing must be selected before NextScreenCommand runs, and the line group is
            // looked up only after the viewer shows that drawing.
            Drawings.SelectedDrawing = Drawing(drawingId);
            Drawings.NextScreenCommand.Execute(null);
            Lines.SelectedLine = Lines.LineCollection.Single(l => l.LineId == lineGroupId);
            Lines.NextScreenCommand.Execute(null);
        }

        private static string Ids(PartsListViewModel parts)
        {
            // Joins part ids in PartsListExporter order, for example "100,14,12,9,15".
            return string.Join(",", parts.PartsListExporter.Select(p => p.PartId));
        }

        [Fact]
        public void DrawingSelection_ListsDrawingsAndOpensTheViewerOnOne()
        {
            // Disposing the server at the end of the block lets the next test start its own.
            using (TestCloud.Start())
            {
                Open();
                Assert.Equal(new[] { "A", "B" }, Drawings.DrawingsList.Select(d => d.DrawingName));
                // The drawing page lists one entry per line, so a tag can appear more than once.
                Assert.Equal(new[] { "CW-1001", "CW-1001", "PW-1002" }, Drawings.LineCollection.Select(l => l.LineTag));

                var b = Drawing("6");
                Drawings.SelectedDrawing = b;
                Drawings.NextScreenCommand.Execute(null);
                Assert.Same(Viewer, ClientApp.ModelerViewModel.CurrentPage);
                Assert.Same(Lines, Viewer.CurrentPanel);
                Assert.Same(b, Viewer.DisplayedDrawing);
                Assert.Equal(b.ViewerURN, Viewer.JavaScriptInteractor.NewUrn);
            }
            // The viewer page gets the drawing's URN in Base64 intact.
            var row = new Row { Id = "9" };
            row.Properties["Urn"] = "urn:adsk.wipprod:fs.file:vf.A~1?version=1";
            // ParseQueryString decodes the query, so the expected "+" and "=" are only there if
            // ViewURL escaped them; an unescaped "+" would come back as a space.
            string document = HttpUtility.ParseQueryString(new Uri(new DrawingInfoViewModel(row).ViewURL).Query)["document"];
            Assert.Equal("dXJuOmFkc2sud2lwcHJvZDpmcy5maWxlOnZmLkF+MT92ZXJzaW9uPTE=", document);
        }

        [Fact]
        public void LineSelection_ListsTheDrawingsLinesAndOpensThePartsList()
        {
            using (TestCloud.Start())
            {
                Open();
                Drawings.SelectedDrawing = Drawing("6");
                Drawings.NextScreenCommand.Execute(null);
                // Drawing B offers line groups 7 and 20, in that order.
                Assert.Equal(new[] { "7", "20" }, Lines.LineCollection.Select(l => l.LineId));

                Lines.SelectedLine = Lines.LineCollection[1];
                // Selecting a line group updates the parts panel's SelectedLine at once, before
                // NextScreenCommand runs.
                Assert.Equal("20", Parts.SelectedLine.LineId);
                Assert.Equal("[\"3D1\"]", Parts.getLineGroupHandlers());
                Lines.NextScreenCommand.Execute(null);
                Assert.Same(Parts, Viewer.CurrentPanel);
            }
        }

        [Fact]
        public void PartsList_ShowsStartInlineEndAndFollowsPipeLinesToTheirBranch()
        {
            using (TestCloud.Start())
            {
                Open();
                OpenLine("5", "7");
                // Inline parts by ParamOnLine, then the group's other line as a branch row.
                Assert.Equal("100,14,12,9,15", Ids(Parts));
                Assert.True(Parts.PartsList.Single(p => p.PartId == "9").IsBranch);

                Parts.BranchListCommand.Execute(Parts.PartsList.Single(p => p.PartId == "9"));
                Assert.Equal("15,16,21", Ids(Parts));

                // Line 21 belongs to line group 20: that line becomes the selected one.
                Parts.PlacePartCommand.Execute("21");
                Assert.Equal("20", Parts.SelectedLine.LineId);
                Assert.Equal("9,22,101", Ids(Parts));

                Parts.LinesScreenCommand.Execute(null);
                Assert.Same(Lines, Viewer.CurrentPanel);
                // Going back to the lines panel drops the branch selection.
                Assert.Null(Parts.SelectedBranchID);
                Lines.HomeScreenCommand.Execute(null);
                Assert.Same(Drawings, ClientApp.ModelerViewModel.CurrentPage);
            }
        }

        [Fact]
        public void PartsList_ALineGroupReachedFromItsOtherDrawing_ShowsItsStartAndEndParts()
        {
            using (TestCloud.Start())
            {
                Open();
                OpenLine("5", "7");
                Parts.BranchListCommand.Execute(Parts.PartsList.Single(p => p.PartId == "9"));
                Parts.PlacePartCommand.Execute("21");
                // Line 9, line 21's start part, leads back to line group 7, now on drawing B.
                Parts.PlacePartCommand.Execute("9");
                Assert.Equal("6", Parts.SelectedLine.DrawingId);
                Assert.Equal("15,16,21", Ids(Parts));
            }
        }

        [Fact]
        public void PartOperations_GoToTheHostAfterTheViewerShowsThePartsDrawing()
        {
            using (TestCloud.Start())
            {
                var host = Open();
                OpenLine("5", "7");
                // With status None, the recorded calls show that clicking part 12 un-ignores it
                // instead of placing it; part 14 has no status, reads as NotMapped, and is placed
                // at index 0.
                host.Statuses["12"] = PartStatus.None;

                Parts.PlacePartCommand.Execute("14");
                Parts.PlacePartCommand.Execute("12");
                Assert.Equal(new[] { "PlacePart 14 0", "IgnorePart 12 False" }, host.Calls);
                Assert.Same(Drawing("5"), Viewer.DisplayedDrawing);

                // The end part stands on drawing B: the viewer changes to it first.
                Parts.PlacePartCommand.Execute("15");
                Assert.Equal("PlacePart 15 0", host.Calls.Last());
                Assert.Same(Drawing("6"), Viewer.DisplayedDrawing);
                Assert.Equal(Drawing("6").ViewerURN, Viewer.JavaScriptInteractor.NewUrn);
                // The lines panel, built again, lists the displayed drawing's lines.
                Lines.LineCollection = null;
                Assert.Equal(new[] { "7", "20" }, Lines.LineCollection.Select(l => l.LineId));

                // An object picked in the viewer places its part, without changing the drawing.
                Parts.PlacePartFromHandle("2B1");
                // Handle "2B1" resolves to part 100.
                Assert.Equal("PlacePart 100 0", host.Calls.Last());
                Assert.Same(Drawing("6"), Viewer.DisplayedDrawing);

                // The extra parts a pipe holds come from the host, one a line.
                host.AdditionalParts["12"] = new List<string> { "Flange", "Gasket" };
                // Extra part names are joined with Environment.NewLine, and a part the host has no
                // entry for gives "" rather than null.
                Assert.Equal("Flange" + Environment.NewLine + "Gasket", Parts.PartsList.Single(p => p.PartId == "12").ExtraPartsInfo);
                Assert.Equal("", Parts.PartsList.Single(p => p.PartId == "14").ExtraPartsInfo);
            }
        }

        [Fact]
        public void Progress_IsTheShareOfDoneParts_AveragedOverADrawingsLines()
        {
            using (TestCloud.Start())
            {
                var host = Open();
                OpenLine("6", "7");
                Parts.BranchListCommand.Execute(Parts.PartsList.Single(p => p.PartId == "9"));
                host.Statuses["100"] = PartStatus.Mapped;
                host.Statuses["16"] = PartStatus.Ignore;
                host.Statuses["12"] = PartStatus.MappedWithIssues;

                // Line group 7: 100, 14, 12, 15 and 15, 16, 21; line group 20 is not loaded.
                Assert.Equal(3.0 / 7, Parts.SelectedLine.Progress, 6);
                Assert.Equal(3.0 / 7, Drawing("5").Progress, 6);
                // Drawing B averages its two line groups: (3/7 + 0) / 2 = 3/14.
                Assert.Equal(3.0 / 14, Drawing("6").Progress, 6);
                // 3/14 × 360 ≈ 77.14, and adding 0.5 before truncating rounds it to 77 degrees.
                Assert.Equal((int)(3.0 / 14 * 360 + 0.5), Drawing("6").ProgressByAngle);
            }
        }

        [Fact]
        public void ClickType_IsResetOutsideAJournalReplay()
        {
            using (TestCloud.Start())
            {
                var host = Open();
                OpenLine("5", "7");
                Parts.ClickType = PartsListClickType.IgnorePart;
                Parts.PlacePartCommand.Execute("14");
                // The IgnorePart click type is not used outside a journal replay: the part is
                // placed and the type goes back to PlacePart.
                Assert.Equal(PartsListClickType.PlacePart, Parts.ClickType);
                Assert.Equal("PlacePart 14 0", host.Calls.Single());
            }
        }

        [Fact]
        public void PnIDKey_APartIdDecidesAlone_OtherwiseAllFieldsCount()
        {
            // Keys with the same first field and the same part id are equal even though the
            // drawing, line group and last field differ.
            Assert.Equal(new PnIDKey("P", "5", "7", "12", "8"), new PnIDKey("P", "6", "20", "12"));
            // A different first field makes the keys unequal despite the same part id.
            Assert.NotEqual(new PnIDKey("P", "5", "7", "12"), new PnIDKey("Q", "5", "7", "12"));
            Assert.True(new PnIDKey("P", "5", "7", null, "8") == new PnIDKey("P", "5", "7", null, "8"));
            // Without a part id, the last field also decides equality.
            Assert.True(new PnIDKey("P", "5", "7", null, "8") != new PnIDKey("P", "5", "7", null, "9"));
            // Comparing with null gives false instead of throwing.
            Assert.False(new PnIDKey("P", "5", null, null) == null);
            // The HashSet keeps one item, so equal keys also share a hash code.
            Assert.Single(new HashSet<PnIDKey> { new PnIDKey("P", "5", "7", "12", "8"), new PnIDKey("P", "6", "20", "12") });
        }

        [Fact]
        public void Keys_AreCompletedFromTheSelection_AndBranchKeysFollowTheLine()
        {
            using (TestCloud.Start())
            {
                Open();
                OpenLine("6", "7");
                var context = PnIdModelerContext.getPnIdModelerContext();
                // ToString joins five slots with "|": the drawing key fills the project and
                // drawing from the context and leaves the rest empty.
                Assert.Equal("P1|6|||", PnIDKey.NewDrawingIdKey("6", context).ToString());
                // A part key also takes the selected line group 7 and puts the part in the last
                // slot.
                Assert.Equal("P1|6|7||12", PnIDKey.NewPartIdKey("12", context).ToString());
                Assert.Equal("PIP", context.getProjectStandard());

                var branchRow = Parts.PartsList.Single(p => p.IsBranch);
                // A branch key puts the line id in the fourth slot and leaves the last one empty.
                Assert.Equal("P1|6|7|9|", context.getBranchKeyByPartInfo(branchRow).ToString());
                Parts.BranchListCommand.Execute(branchRow);
                // After following the branch, the end part 21 lies in group 20, so its key takes
                // that group and the part is flagged as belonging to another line group.
                Assert.Equal("P1|6|20|21|", context.getBranchKeyByPartInfo(Parts.EndPart).ToString());
                Assert.True(Parts.EndPart.IsDiffLineGroup);
            }
        }

        [Fact]
        public void LineGroupHandlers_AreAQuotedListWithoutOtherLineGroupsParts()
        {
            using (TestCloud.Start())
            {
                Open();
                OpenLine("5", "7");
                // Handles come from the parts' entity links, each quoted, in list order.
                Assert.Equal("[\"2C3\",\"2C2\",\"3A0\"]", Parts.getLineGroupHandlers());
                Parts.PartsList[1].IsDiffLineGroup = true;
                Parts.PartsList[0].PartRow.EntityLinks.Clear();
                // Rows flagged IsDiffLineGroup or left without entity links drop out.
                Assert.Equal("[\"3A0\"]", Parts.getLineGroupHandlers());
                Parts.PartsList[2].PartRow.EntityLinks.Clear();
                // With no handles left, the result is an empty string, not "[]".
                Assert.Equal("", Parts.getLineGroupHandlers());
            }
        }

        [Fact]
        public void DrawingProgress_IsZeroWithoutLinesAndCompleteWithAnEmptyList()
        {
            using (TestCloud.Start())
            {
                Open();
                var row = new Row { Id = "99" };
                row.Properties["Dwg Name"] = "C.dwg";
                // Drawing 99 has no line groups: its list loads empty.
                Assert.Equal(1.0, new DrawingInfoViewModel(row).Progress);
                // With a null project, the replacement context gives a drawing without lines
                // progress 0 instead of 1.
                PnIdModelerContext.createPnIdModelerContext(null);
                Assert.Equal(0.0, new DrawingInfoViewModel(row).Progress);
            }
        }
    }
}
