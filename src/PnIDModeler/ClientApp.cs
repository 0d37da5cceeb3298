using System;
using System.IO;
using System.Threading.Tasks;
using Autodesk.ProcessPower.P360.Data;
using Autodesk.ProcessPower.ProjectManagerUI;
using PnIDModeler.Resources;
using PnIDModeler.ViewModels;

namespace PnIDModeler
{
    /// <summary>
    /// What the host calls to start the add-in; it holds the add-in's shared state.
    /// </summary>
    public static class ClientApp
    {
        /// <summary>
        /// The host application; set by Start.
        /// </summary>
        public static IHostApp HostApp { get; set; }

        public static ModelerViewModel ModelerViewModel { get; private set; }

        /// <summary>
        /// View model of the open-project dialog while it is shown.
        /// </summary>
        public static P360OpenProjectDialogViewModel ProjectSelectionViewModel { get; set; }

        /// <summary>
        /// The part-type mapping in effect: the default file's, or the last one imported.
        /// </summary>
        public static PnIDRevitClassMapping ClassMapping { get; set; }

        /// <summary>
        /// Starts the add-in for the host: the modeler's pages, with the welcome page showing,
        /// and the default part-type mapping.
        /// </summary>
        public static void Start(IHostApp hostApp)
        {
            HostApp = hostApp;
            ModelerViewModel = new ModelerViewModel();
            string mappingFile = ImportExportPartTypeMappingViewModel.DefaultPartTypeMappingFilePath;
            ClassMapping = File.Exists(mappingFile) ? PnIDRevitClassMapping.FromXmlFile(mappingFile) : null;
        }

        /// <summary>
        /// Shows the open-project dialog, for the host's invokeOpenProjectDialog, and opens the
        /// project chosen in it. Returns whether a project was chosen.
        /// </summary>
        public static bool ShowOpenProjectDialog()
        {
            new P360OpenProjectDialog().ShowDialog();
            var dialogViewModel = ProjectSelectionViewModel;
            if (dialogViewModel == null || dialogViewModel.DialogResult != true || dialogViewModel.SelectedProject == null)
                return false;
            OpenProject(dialogViewModel.SelectedProject);
            return true;
        }

        /// <summary>
        /// Associates the project with the host's document, then loads it into the modeler in the
        /// background; a failure goes to the host and the welcome page shows again. Returns null
        /// when the host refuses the project.
        /// </summary>
        public static Task OpenProject(ProjectInfo project)
        {
            if (!HostApp.SwitchPnIDProject(project.Id, project.Name))
                return null;
            return Task.Run(() =>
            {
                try
                {
                    ModelerViewModel.SyncProject(project);
                }
                catch (Exception ex)
                {
                    HostApp.ReportError(ResourceMain.IDS_PROJECT_OOPS, ex.Message);
                    ModelerViewModel.CurrentPage = ModelerViewModel.Pages[2];
                }
            });
        }
    }
}
