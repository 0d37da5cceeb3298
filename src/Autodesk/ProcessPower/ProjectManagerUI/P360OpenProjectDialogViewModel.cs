/*
 * Drives an open-project dialog as a set of page view models, switching CurrentPage among a
 * projects list, progress, filler and error page. StartOpenProjectProcess checks entitlement and
 * starts a background worker. That worker fetches the user's A360 hubs and projects and the plant
 * projects, groups the plant projects by hub name and A360 project name into the list page's
 * dictionary, and reports outcomes as small integer result codes. When the list page signals
 * MoveToNextScreen, a second worker requests the chosen project. Its completion either sets
 * DialogResult and calls CloseAction or shows the error page.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Reflection;
using System.ComponentModel;
using System.Windows;
using System.Net.Http;
using Autodesk.Http.JsonApi;
using Autodesk.JsonApi.Model;
using Autodesk.JsonApi.Serialization;
using Autodesk.Plant.Common.Entities;
using Autodesk.Plant.Projects.Client;
using Newtonsoft.Json;
using Autodesk.ProcessPower.P360.Data;
using PnIDModeler;
using PnIDModeler.Web;
using PnIDModeler.Resources;
using ProjectInfo = Autodesk.ProcessPower.P360.Data.ProjectInfo;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// View Model for main window of Open Project dialog box
    /// </summary>
    public class P360OpenProjectDialogViewModel : P360OpenProjectViewModel
    {
        #region Other private fields

        /// <summary>
        /// Loads hubs, A360 projects and plant projects off the calling thread; its DoWork sets
        /// e.Result to 1, 2 or 3, or leaves it null, and its completion handler picks the page from
        /// that.
        /// </summary>
        private readonly System.ComponentModel.BackgroundWorker workerA360ProjectsList = new System.ComponentModel.BackgroundWorker();
        /// <summary>
        /// Requests the project chosen on the list page, passed as the worker argument; its
        /// completion handler only distinguishes error, cancellation and success.
        /// </summary>
        private readonly System.ComponentModel.BackgroundWorker workerA360OpenProject = new System.ComponentModel.BackgroundWorker();

        #endregion

        #region Individual views view models

        /// <summary>
        /// Page view models are created once in the constructor and reused; the error page is
        /// shared by every failure path, each of which overwrites its heading and detail and, in
        /// some cases, ErrType.
        /// </summary>
        private P360OpenProject_ProjectsListViewModel _OpenProject_ProjectsListViewModel = null;
        private P360OpenProject_ProgressViewModel _OpenProject_ProgressViewModel = null;
        private P360OpenProject_FillerViewModel _OpenProject_FillerViewModel = null;
        private P360OpenProject_ErrorMessageViewModel _OpenProject_ErrorMessageViewModel = null;
        #endregion

        #region Public Properties

        /// <summary>
        /// List of wizard pages for wizard navigation
        /// </summary>
        private readonly ObservableCollection<P360OpenProjectViewModel>
            _Pages = new ObservableCollection<P360OpenProjectViewModel>();
        /// <summary>
        /// Holds the four pages in the order the constructor adds them: projects list, progress,
        /// filler, error message.
        /// </summary>
        public ObservableCollection<P360OpenProjectViewModel> Pages
        {
            get { return _Pages; }
        }

        /// <summary>
        /// Currently selected page view model
        /// </summary>
        private P360OpenProjectViewModel _CurrentPage;
        /// <summary>
        /// Setting it raises CurrentPage so the view swaps the displayed page; it is assigned from
        /// StartOpenProjectProcess and from the worker completion handlers.
        /// </summary>
        public P360OpenProjectViewModel CurrentPage
        {
            get { return _CurrentPage; }
            set
            {
                _CurrentPage = value;
                RaisePropertyChanged("CurrentPage");
            }
        }

        private Nullable<bool> _DialogResult = null;
        /// <summary>
        /// Set to true right before CloseAction is called; otherwise it stays null.
        /// </summary>
        public Nullable<bool> DialogResult
        {
            get
            {
                return _DialogResult;
            }
            set
            {
                _DialogResult = value;
                RaisePropertyChanged("DialogResult");
            }
        }

        /// <summary>
        /// Must be assigned by the code that shows the dialog before an open can complete, because
        /// it is invoked without a null check.
        /// </summary>
        public Action CloseAction { get; set; }
        public ProjectInfo SelectedProject { get; set; }

        /// <summary>
        /// Defaults to true; when false, the list page's MoveToNextScreen shows the forbidden
        /// message instead of opening the project.
        /// </summary>
        public bool HasPermissionToAssociatedProject { get; set; } = true;

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public P360OpenProjectDialogViewModel()
        {
            // Handlers are wired once here, and every RunWorkerAsync call on these workers reuses
            // them.
            workerA360ProjectsList.DoWork += new DoWorkEventHandler(workerA360ProjectsList_DoWork);
            workerA360ProjectsList.RunWorkerCompleted += new RunWorkerCompletedEventHandler(workerA360ProjectsList_RunWorkerCompleted);
            workerA360OpenProject.DoWork += new DoWorkEventHandler(workerA360OpenProject_DoWork);
            workerA360OpenProject.RunWorkerCompleted += new RunWorkerCompletedEventHandler(workerA360OpenProject_RunWorkerCompleted);
            _Pages = new ObservableCollection<P360OpenProjectViewModel>();

            _OpenProject_ProjectsListViewModel = new P360OpenProject_ProjectsListViewModel();
            // The list page reports its commands by raising PropertyChanged with the pseudo names
            // HelpInvoked and MoveToNextScreen, which this handler listens for.
            _OpenProject_ProjectsListViewModel.PropertyChanged += new PropertyChangedEventHandler(projectSelectionProjectsListViewModel_PropertyChanged);
            _Pages.Add(_OpenProject_ProjectsListViewModel);

            _OpenProject_ProgressViewModel = new P360OpenProject_ProgressViewModel();
            _Pages.Add(_OpenProject_ProgressViewModel);

            _OpenProject_FillerViewModel = new P360OpenProject_FillerViewModel();
            _OpenProject_FillerViewModel.PropertyChanged += new PropertyChangedEventHandler(projectSelectionFillerViewModel_PropertyChanged);
            _Pages.Add(_OpenProject_FillerViewModel);

            _OpenProject_ErrorMessageViewModel = new P360OpenProject_ErrorMessageViewModel();
            _Pages.Add(_OpenProject_ErrorMessageViewModel);

            // Clears the shared P360SimpleODataClient and ProjectsService instances each time a
            // dialog view model is built.
            P360SimpleODataClient.Instance = null;
            ProjectsService.Instance = null;
        }

        public void StartOpenProjectProcess()
        {
            // Once the error page is showing, for example after a failed entitlement check,
            // repeated calls leave it in place instead of reloading.
            if (CurrentPage != null && CurrentPage == _OpenProject_ErrorMessageViewModel)
            {
                return;
            }
            // The entitlement check runs before any web request; without entitlement the
            // NoEntitlement page is shown and no worker starts.
            if (!ClientApp.HostApp.HasEntitlement())
            {
                _OpenProject_ErrorMessageViewModel.ErrType = P360OpenProject_ErrorMessageViewModel.ErrorType.NoEntitlement;
                _OpenProject_ErrorMessageViewModel.ErrorHeading = ResourceMain.NoEntitlementTitle;
                _OpenProject_ErrorMessageViewModel.ErrorDetail = ResourceMain.NoEntitlementDetail;
                CurrentPage = _OpenProject_ErrorMessageViewModel;
                return;
            }

            // The filler page covers the wait while the list worker runs; RunWorkerAsync throws
            // InvalidOperationException if that worker is still busy.
            CurrentPage = _OpenProject_FillerViewModel;
            workerA360ProjectsList.RunWorkerAsync();
        }

        /// <summary>
        /// Move to next page when Next button is invoked
        /// </summary>
        /// <param name="obj">command parameter passed in</param>
        public override void MoveToNextScreen(object obj)
        {
        }

        /// <summary>
        /// Help button invocation
        /// </summary>
        /// <param name="obj">command parameter passed in</param>
        public override void HelpInvoked(object obj)
        {
        }

        #region Other Methods and Events

        /// <summary>
        /// Maps a service error message to display text. An AggregateException from the task waits
        /// is read through its first inner exception. Only the exact text "Forbidden" is replaced
        /// by the localized forbidden message; any other message is shown unchanged. The second
        /// parameter is accepted but ignored.
        /// </summary>
        internal static string DocumentExceptionMessage(Exception ex, bool bA360Proj = false)
        {
            AggregateException aggregate = ex as AggregateException;
            if (aggregate != null)
                ex = aggregate.Flatten().InnerException ?? ex;
            if (ex.Message == "Forbidden")
            {
                return ResourceMain.IDS_OOPS_MORE_INFO_FORBIDDEN;
            }
            return ex.Message;
        }

        private void workerA360OpenProject_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The opening overlay and the disabled dock panel set when the open started are undone
            // first, whatever the outcome.
            _OpenProject_ProjectsListViewModel.OpeningProjectVisibility = Visibility.Hidden;
            _OpenProject_ProjectsListViewModel.DockPanelIsEnabled = true;

            // Any error from the open request, whatever its cause, is shown as the NoPermission
            // page.
            if (e.Error != null)
            {
                _OpenProject_ErrorMessageViewModel.ErrType = P360OpenProject_ErrorMessageViewModel.ErrorType.NoPermission;
                _OpenProject_ErrorMessageViewModel.ErrorHeading = ResourceMain.NoPermissionTitle;
                _OpenProject_ErrorMessageViewModel.ErrorDetail = ResourceMain.NoPermissionDetail;
                CurrentPage = _OpenProject_ErrorMessageViewModel;
                return;
            }
            if (e.Cancelled)
            {
                CurrentPage = _OpenProject_ErrorMessageViewModel;
                _OpenProject_ErrorMessageViewModel.ErrorHeading = ResourceMain.IDS_OPEN_PROJECT_CANCEL;
                _OpenProject_ErrorMessageViewModel.ErrorDetail = ResourceMain.IDS_OPEN_PROJECT_CANCEL_MORE_INFO;
                return;
            }

            // On success the error page is reused to show the success text, then DialogResult is
            // set and the dialog closed.
            CurrentPage = _OpenProject_ErrorMessageViewModel;
            _OpenProject_ErrorMessageViewModel.ErrorHeading = ResourceMain.IDS_OPEN_PROJECT_SUCCESS;
            _OpenProject_ErrorMessageViewModel.ErrorDetail = ResourceMain.IDS_OPEN_PROJECT_SUCCESS_MORE_INFO;
            DialogResult = true;
            CloseAction();
        }

        /// <summary>
        /// Shows the forbidden message under the generic heading; ErrType keeps whatever value an
        /// earlier path set.
        /// </summary>
        public void ShowErrorMessagePage()
        {
            _OpenProject_ErrorMessageViewModel.ErrorHeading = ResourceMain.IDS_PROJECT_OOPS;
            _OpenProject_ErrorMessageViewModel.ErrorDetail = ResourceMain.IDS_OOPS_MORE_INFO_FORBIDDEN;
            CurrentPage = _OpenProject_ErrorMessageViewModel;
        }

        /// <summary>
        /// Requests the project information of a project
        /// </summary>
        /// <param name="projectId">id of the project</param>
        /// <param name="bThrowException">rethrow errors instead of returning null</param>
        /// <returns>the project, or null</returns>
        public static ProjectInfo OpenPnIdProject(string projectId, bool bThrowException = false)
        {
            try
            {
                // The request runs synchronously here; a response of another type falls through to
                // the final return of null.
                GetProjectInfoResponse response = AdWebServices.CreateGetProjectInfoRequest(projectId).GetResponse() as GetProjectInfoResponse;
                if (response != null)
                {
                    return response.Project;
                }
            }
            catch (AggregateException ex)
            {
                // Both catch blocks journal the message under this method's name; with
                // bThrowException false the caller only sees null.
                ClientApp.HostApp.PnidJournalComment(MethodInfo.GetCurrentMethod().Name, ex.Message);
                if (!bThrowException)
                {
                    return null;
                }
                // For an aggregate failure, only the inner exception's message is carried into a
                // new plain Exception, so callers such as the open worker receive that text.
                throw new Exception(ex.InnerException.Message);
            }
            catch (Exception ex)
            {
                ClientApp.HostApp.PnidJournalComment(MethodInfo.GetCurrentMethod().Name, ex.Message);
                if (!bThrowException)
                {
                    return null;
                }
                throw ex;
            }
            return null;
        }

        private void workerA360OpenProject_DoWork(object sender, DoWorkEventArgs e)
        {
            // Argument is the SelectedProject passed to RunWorkerAsync; with bThrowException true,
            // a failed request reaches the completion handler as e.Error instead of a null result.
            ProjectInfo AProject = e.Argument as ProjectInfo;
            string strName = string.Empty;
            var p360Project = OpenPnIdProject(AProject.Id, true);
            if (p360Project != null)
            {
                strName = p360Project.Name;
            }
            e.Result = strName;
        }

        /// <summary>
        /// Executes when worker completes working on list of projects
        /// </summary>
        /// <param name="sender">Background worker</param>
        /// <param name="e">event arguments</param>
        private void workerA360ProjectsList_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Cancellation is handled before errors; any exception thrown in DoWork arrives here
            // as e.Error.
            if (e.Cancelled)
            {
                _OpenProject_ErrorMessageViewModel.ErrorHeading = ResourceMain.IDS_LIST_PROJECT_CANCEL;
                _OpenProject_ErrorMessageViewModel.ErrorDetail = string.Empty;
                CurrentPage = _OpenProject_ErrorMessageViewModel;
                return;
            }
            if (e.Error != null)
            {
                _OpenProject_ErrorMessageViewModel.ErrorHeading = ResourceMain.IDS_LIST_PROJECT_ERROR;
                // e.Error can be the AggregateException from the task waits in FetchA360Projects;
                // DocumentExceptionMessage reads its first inner message.
                _OpenProject_ErrorMessageViewModel.ErrorDetail = DocumentExceptionMessage(e.Error, bA360Proj: true);
                CurrentPage = _OpenProject_ErrorMessageViewModel;
                return;
            }

            // DoWork leaves Result null when grouping succeeds, so iResult stays 0; code 3 is not
            // matched below and also reaches the list page.
            int iResult = 0;
            if (e.Result != null && e.Result is int)
            {
                iResult = (int)e.Result;
            }

            if (iResult == 1)
            {
                _OpenProject_ErrorMessageViewModel.ErrType = P360OpenProject_ErrorMessageViewModel.ErrorType.NoHub;
                _OpenProject_ErrorMessageViewModel.ErrorHeading = ResourceMain.NoHubErrorTitle;
                _OpenProject_ErrorMessageViewModel.ErrorDetail = ResourceMain.NoHubErrorDetail;
                CurrentPage = _OpenProject_ErrorMessageViewModel;
                return;
            }
            if (iResult == 2)
            {
                _OpenProject_ErrorMessageViewModel.ErrType = P360OpenProject_ErrorMessageViewModel.ErrorType.NoBIMProject;
                _OpenProject_ErrorMessageViewModel.ErrorHeading = ResourceMain.NoBIM360ProjectErrorTitle;
                _OpenProject_ErrorMessageViewModel.ErrorDetail = ResourceMain.NoBIM360ProjectErrorDetail;
                CurrentPage = _OpenProject_ErrorMessageViewModel;
                return;
            }

            // With code 3 the grouping is empty, so the list page is shown with its no-project
            // notice made visible.
            CurrentPage = _OpenProject_ProjectsListViewModel;

            if (_OpenProject_ProjectsListViewModel.HubsProjectsDocProjects == null || _OpenProject_ProjectsListViewModel.HubsProjectsDocProjects.Count <= 0)
            {
                // no projects available
                _OpenProject_ProjectsListViewModel.NoProjectErrVisibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Returns an empty collection, not null, when the response has the wrong type. A failed
        /// request is journaled and rethrown, so the list worker shows it as an error instead of
        /// "no projects".
        /// </summary>
        public ObservableCollection<ProjectInfo> FetchPlantProjectsList()
        {
            ObservableCollection<ProjectInfo> projList = new ObservableCollection<ProjectInfo>();
            try
            {
                GetProjectsListResponse response = AdWebServices.CreateGetProjectsListRequest().GetResponse() as GetProjectsListResponse;
                if (response != null)
                {
                    foreach (ProjectInfo item in response.ProjectsList)
                    {
                        projList.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                ClientApp.HostApp.PnidJournalComment(MethodInfo.GetCurrentMethod().Name, ex.Message);
                throw;
            }

            return projList;
        }

        /// <summary>
        /// Collects the A360 projects of all hubs the user can access
        /// </summary>
        /// <param name="isNoHub">set when no hub is available</param>
        /// <returns>list of A360 projects</returns>
        public List<DocA360Project> FetchA360Projects(out bool isNoHub)
        {
            // Blocks the worker thread on the async hubs request; a failure surfaces from Wait as
            // an AggregateException.
            isNoHub = false;
            IPlantProjectsClient projectsClient = ProjectsService.Instance.Client;
            JsonApiResponse getA360HubsResponseJsonApi = null;
            Task.Run(async () =>
            {
                getA360HubsResponseJsonApi = await projectsClient.GetA360Hubs(default(CancellationToken));
            }).Wait();

            // Each JSON:API resource in the response becomes one A360HubResponse.
            List<A360HubResponse> hubs = getA360HubsResponseJsonApi.Document.Resources
                .Select(resource => JsonApiConvert.Deserialize<A360HubResponse>(resource, (JsonSerializerSettings)null))
                .ToList();

            // A ConcurrentBag collects results because the per-hub lambdas below can continue on
            // different threads after their awaits; its enumeration order is not the order of the
            // hubs.
            ConcurrentBag<DocA360Project> bag = new ConcurrentBag<DocA360Project>();
            // An empty hub list is reported through isNoHub, which DoWork turns into result code
            // 1.
            if (hubs.Count == 0)
            {
                isNoHub = true;
                return bag.ToList();
            }

            // All hubs are queried concurrently and WaitAll blocks until every one finishes; a
            // failure in any hub rethrows as an AggregateException, and the collected list is
            // never returned.
            Task.WaitAll(hubs.Select(async hub =>
            {
                // With API version 1 a message box is shown and the hub adds nothing; otherwise
                // only hubs whose id starts with "a." are queried, and other hubs add nothing.
                if (ProjectsService.Instance.P360APIVersion == 1)
                {
                    MessageBox.Show("we don't support v1 anymore");
                }
                else if (hub.A360HubId.StartsWith("a."))
                {
                    JsonApiResponse hubProjectsResponse = await projectsClient.GetA360HubProjects(hub.A360HubId, default(CancellationToken));
                    // The hub-projects call returns a job; the JobId from its first resource is
                    // waited on through CloudDocumentService, and the job's Data string holds a
                    // JSON:API document of the projects.
                    string jobData = CloudDocumentService.WaitJobRequestComplete(hubProjectsResponse.Document.Resources.First().Attributes["JobId"].ToString(), 60, null).Data;
                    JsonSerializerSettings settings = new JsonSerializerSettings();
                    // DocumentJsonConverter is registered so the job data parses into an
                    // ApiDocument, whose resources are then deserialized like the hubs above.
                    settings.Converters.Add(new DocumentJsonConverter());
                    JsonConvert.DeserializeObject<ApiDocument>(jobData, settings).Resources
                        .Select(resource => JsonApiConvert.Deserialize<A360ProjectResponse>(resource, (JsonSerializerSettings)null))
                        .ToList()
                        .ForEach(project =>
                        {
                            // Each project is flattened into a CloudDocA360Project that carries
                            // its hub's id, name and edition, so the later grouping can key on the
                            // hub name.
                            CloudDocA360Project a360Project = new CloudDocA360Project();
                            a360Project.HubId = hub.A360HubId;
                            a360Project.HubName = hub.Name;
                            a360Project.HubEdition = hub.Edition;
                            a360Project.A360ProjectId = project.A360ProjectId;
                            a360Project.Name = project.Name;
                            a360Project.RootFolderUrn = project.ProjectRootFolderUrn;
                            bag.Add(a360Project);
                        });
                }
            }).ToArray());

            return bag.ToList();
        }

        /// <summary>
        /// Perform background task
        /// </summary>
        /// <param name="sender">Background worker</param>
        /// <param name="e">event arguments</param>
        private void workerA360ProjectsList_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                bool isNoHub = false;
                List<DocA360Project> A360Projects = FetchA360Projects(out isNoHub);

                if (isNoHub)
                {
                    e.Result = 1;
                    return;
                }

                // Only entries with an A360ProjectId can match plant projects below; if none
                // remain, result code 2 is set.
                List<DocA360Project> A360ValidProjects = new List<DocA360Project>();
                foreach (var item in A360Projects)
                {
                    if (item.A360ProjectId != null)
                    {
                        A360ValidProjects.Add(item);
                    }
                }
                if (A360ValidProjects.Count == 0)
                {
                    // no associated BIM360 projects
                    e.Result = 2;
                    return;
                }

                Dictionary<string, Dictionary<string, List<ProjectInfo>>> hubprojectprojects =
                    new Dictionary<string, Dictionary<string, List<ProjectInfo>>>();
                // The dictionary is handed to the list page before it is filled, so the setter's
                // change notifications fire while it is still empty; the entries added below
                // appear on later reads of the list page's properties.
                _OpenProject_ProjectsListViewModel.HubsProjectsDocProjects = hubprojectprojects;

                List<CloudDocProject> cloudProjectList = new List<CloudDocProject>();
                // FetchPlantProjectsList rethrows request failures; they land in the catch below
                // and reach the completion handler as e.Error.
                foreach (ProjectInfo pi in FetchPlantProjectsList())
                {
                    cloudProjectList.Add(new CloudDocProject(pi));
                }

                // group the plant projects by hub and A360 project
                foreach (CloudDocProject cloudProject in cloudProjectList)
                {
                    // Matching is a substring test: a plant project whose ProjectId is "x1"
                    // matches an A360 project with id "b.x1" and is grouped under that entry's hub
                    // name and project name.
                    string projectId = cloudProject.GetProjectProperty("ProjectId");
                    foreach (DocA360Project a360Project in A360ValidProjects)
                    {
                        if (!string.IsNullOrEmpty(a360Project.A360ProjectId) && !string.IsNullOrEmpty(projectId) && a360Project.A360ProjectId.Contains(projectId))
                        {
                            if (!hubprojectprojects.ContainsKey(a360Project.HubName))
                            {
                                hubprojectprojects.Add(a360Project.HubName, new Dictionary<string, List<ProjectInfo>>());
                            }

                            Dictionary<string, List<ProjectInfo>> a360projectprojects = hubprojectprojects[a360Project.HubName];
                            if (!a360projectprojects.ContainsKey(a360Project.Name))
                            {
                                a360projectprojects.Add(a360Project.Name, new List<ProjectInfo>());
                            }
                            // Two A360 projects with the same name in one hub share a single list,
                            // since the keys are names rather than ids.
                            List<ProjectInfo> projs = a360projectprojects[a360Project.Name];
                            projs.Add(cloudProject.ProjectInfo);
                            a360projectprojects[a360Project.Name] = projs;
                            hubprojectprojects[a360Project.HubName] = a360projectprojects;
                            // The break puts each plant project into at most one group, that of
                            // the first matching A360 project in bag order; plant projects that
                            // match none are left out.
                            break;
                        }
                    }
                }

                // Code 3 means no plant project matched any A360 project.
                if (hubprojectprojects.Count == 0)
                {
                    // no projects at all
                    e.Result = 3;
                }

            }
            catch (Exception ex)
            {
                // The failure is journaled and rethrown so RunWorkerCompleted receives it in
                // e.Error.
                ClientApp.HostApp.PnidJournalComment(MethodInfo.GetCurrentMethod().Name, ex.Message);
                throw ex;
            }
        }

        private void projectSelectionFillerViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        void projectSelectionProjectsListViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HelpInvoked")
            {
                LaunchBrowser();
                return;
            }
            if (e.PropertyName == "MoveToNextScreen")
            {
                // Reading SelectedProject on the list page may pick the host's associated project
                // when nothing has been selected yet.
                SelectedProject = _OpenProject_ProjectsListViewModel.SelectedProject;
                if (!HasPermissionToAssociatedProject)
                {
                    ShowErrorMessagePage();
                    return;
                }
                // The overlay and the disabled panel stay in place until
                // workerA360OpenProject_RunWorkerCompleted restores them.
                _OpenProject_ProjectsListViewModel.OpeningProjectVisibility = Visibility.Visible;
                _OpenProject_ProjectsListViewModel.DockPanelIsEnabled = false;

                workerA360OpenProject.RunWorkerAsync(SelectedProject);
                return;
            }
        }

        void projectSelectionProgressViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HelpInvoked")
            {
                LaunchBrowser();
                return;
            }
        }

        void projectSelectionFinishViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HelpInvoked")
            {
                LaunchBrowser();
                return;
            }
            if (e.PropertyName == "MoveToNextScreen")
            {
                DialogResult = true;
                CloseAction();
                return;
            }
        }

        /// <summary>
        /// Populate A360 Project list at the beginning or cancellation
        /// </summary>
        private void PopulateA360ProjectsList()
        {
            // Restarts the list worker with the same completion handling as
            // StartOpenProjectProcess, but without the entitlement check or the filler page.
            workerA360ProjectsList.RunWorkerAsync();
        }

        private void LaunchBrowser()
        {
        }

        #endregion
    }
}
