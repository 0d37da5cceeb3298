using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Autodesk.ProcessPower.P360.Data;
using Autodesk.ProcessPower.ProjectManagerUI;
using CloudService;
using PnIDModeler.Models;
using PnIDModeler.Resources;
using PnIDModeler.ViewModels;
using PnIDModeler.Web;
using Xunit;

namespace PnIDModeler.Tests
{
    /// <summary>
    /// The start of the add-in as ClientApp joins it: the welcome page, the request for the
    /// open-project dialog, and opening a project up to the drawing selection page. The dialog's
    /// window is WPF and is not run here; its view model is.
    /// </summary>
    public class StartFlowTests : IDisposable
    {
        /// <summary>A host that refuses to associate any project with its document.</summary>
        private class RefusingHost : RecordingHost, IHostApp
        {
            bool IHostApp.SwitchPnIDProject(string projectId, string projectName)
            {
                Calls.Add("SwitchPnIDProject " + projectId);
                return false;
            }
        }

        public void Dispose()
        {
            ClientApp.HostApp = null;
            ClientApp.ClassMapping = null;
        }

        /// <summary>
        /// Starts the stand-in on the sample project without its drawing rows: GetDrawingsListRequest
        /// refreshes the drawing page through WPF's Dispatcher, which Mono lacks.
        /// </summary>
        private static CloudServer ServeNoDrawings()
        {
            return TestCloud.Serve(data =>
            {
                var rows = data["Projects"][0]["DataSets"][0]["Tables"].Single(t => (string)t["Id"] == "PnPDrawings")["Rows"];
                foreach (var row in rows.Where(r => (string)r["PnPType"] == "DWG").ToList())
                    row.Remove();
            });
        }

        [Fact]
        public void Start_ShowsTheWelcomePage()
        {
            var host = new RecordingHost();
            ClientApp.Start(host);
            Assert.IsType<WelcomeOrMessageViewModel>(ClientApp.ModelerViewModel.CurrentPage);
        }

        [Fact]
        public void WelcomeNext_AsksTheHostForTheOpenProjectDialog()
        {
            var host = new RecordingHost();
            ClientApp.Start(host);
            var welcome = ClientApp.ModelerViewModel.CurrentPage;
            welcome.NextScreenCommand.Execute(null);
            // The licence is checked by the dialog, not by the welcome page.
            Assert.Equal(new[] { "invokeOpenProjectDialog True" }, host.Calls);
            Assert.Same(welcome, ClientApp.ModelerViewModel.CurrentPage);
        }

        [Fact]
        public async Task OpenProject_SwitchesTheHostsProject_ThenSyncsToTheDrawingSelectionPage()
        {
            var host = new RecordingHost();
            ClientApp.Start(host);
            var modeler = ClientApp.ModelerViewModel;
            var sync = (PnIdProjectSyncViewModel)modeler.Pages[3];
            var seen = new List<string>();
            sync.PropertyChanged += (s, e) => seen.Add(modeler.CurrentPage.GetType().Name + " " + sync.SyncProgress);
            modeler.PropertyChanged += (s, e) => seen.Add(modeler.CurrentPage.GetType().Name + " " + sync.SyncProgress);
            using (var cloud = ServeNoDrawings())
            {
                var project = ((GetProjectsListResponse)AdWebServices.CreateGetProjectsListRequest().GetResponse()).ProjectsList.Single();
                await ClientApp.OpenProject(project);

                Assert.Equal(new[] { "SwitchPnIDProject P1" }, host.Calls);
                Assert.Equal("Sample Plant", host.GetAssociatedProjectName());
                // The progress is reset before the sync page shows, and is full before it goes.
                Assert.Equal(new[]
                {
                    "WelcomeOrMessageViewModel 0", "PnIdProjectSyncViewModel 0",
                    "PnIdProjectSyncViewModel 100", "DrawingSelectionViewModel 100",
                }, seen);
                Assert.Same(project, modeler.CurrentPage.SelectedProject);
                // The project's substitution palettes were fetched beside its other local files.
                Assert.Equal(Path.Combine(Path.GetTempPath(), "PnIDModeler", "P1", "Symbols/GateValve.png"),
                    PnIdModelerContext.getPnIdModelerContext().SubstitutionPalettesImages["gatevalve"]);
                Assert.Empty(((DrawingSelectionViewModel)modeler.CurrentPage).DrawingsList);
                Assert.Single(cloud.Requests, r => r.PathAndQuery.Contains("/Rows?"));
            }
        }

        [Fact]
        public async Task OpenProject_ReportsAFailedSyncToTheHost_AndShowsTheWelcomePageAgain()
        {
            var host = new RecordingHost();
            ClientApp.Start(host);
            // No cloud stand-in runs: loading the drawings fails.
            await ClientApp.OpenProject(new ProjectInfo { Id = "P1", Name = "Sample Plant" });
            Assert.StartsWith("ReportError ", host.Calls.Last());
            Assert.IsType<WelcomeOrMessageViewModel>(ClientApp.ModelerViewModel.CurrentPage);
        }

        [Fact]
        public void OpenProjectDialog_RefusedLicence_ShowsTheNoEntitlementPageWithItsLink()
        {
            ClientApp.HostApp = new RecordingHost();
            var dialog = new P360OpenProjectDialogViewModel();
            var errorPage = (P360OpenProject_ErrorMessageViewModel)dialog.Pages[3];
            var changed = new List<string>();
            errorPage.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            dialog.StartOpenProjectProcess();
            Assert.Same(errorPage, dialog.CurrentPage);
            Assert.Equal(ResourceMain.Close, errorPage.ButtonText);
            Assert.Equal(Visibility.Visible, errorPage.C4RWarningVisibility);
            Assert.Contains("C4RWarningVisibility", changed);
        }

        [Fact]
        public void Refused_TheLicenceGreysTheWelcomePage_AndARefusedProjectIsNotOpened()
        {
            var host = new RefusingHost();
            ClientApp.Start(host);
            var welcome = (WelcomeOrMessageViewModel)ClientApp.ModelerViewModel.CurrentPage;
            Assert.False(welcome.HasC4REntitlement);
            Assert.Equal("#d3d3d3", welcome.ButtonBackground);

            host.Calls.Clear();
            Assert.Null(ClientApp.OpenProject(new ProjectInfo { Id = "P1", Name = "Sample Plant" }));
            Assert.Equal(new[] { "SwitchPnIDProject P1" }, host.Calls);
            Assert.Same(welcome, ClientApp.ModelerViewModel.CurrentPage);
        }
    }
}
