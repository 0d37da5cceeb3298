/*
 * Holds the grouped plant projects for the project list page as a dictionary of hub name to A360
 * project name to plant projects, and derives three cascading lists from it for binding. HubsList
 * and A360ProjectsList each put an "all" entry first. On each read they reset the next selection
 * to that entry, which raises change notifications down the chain to ProjectsList. ProjectsList
 * filters by SelectedHub and SelectedA360Project, and SelectedProject falls back to the host's
 * associated project when nothing is selected. The dialog view model fills the dictionary and
 * receives the Next and Help commands through PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Net.Http;
using Autodesk.Http.JsonApi;
using Autodesk.JsonApi.Serialization;
using Autodesk.Plant.Common.Entities;
using Autodesk.Plant.Projects.Client;
using Newtonsoft.Json;
using Microsoft.Win32;
using Microsoft.Extensions.Configuration;
using Autodesk.ProcessPower.P360.Data;
using PnIDModeler;
using Autodesk.Plant.Notification.Client;
using PnIDModeler.Resources;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// View Model for project selection view
    /// </summary>
    internal class P360OpenProject_ProjectsListViewModel : P360OpenProjectViewModel
    {
        private string _SelectedHub;
        private string _SelectedA360Project;

        /// <summary>
        /// These texts head the hub and project lists as the "all" choice; they are compared
        /// case-insensitively, so a real hub or project name equal to one of them is treated as
        /// "all".
        /// </summary>
        public static string AllHubs = ResourceMain.IDS_LIST_ALL_HUBS;
        public static string AllA360Projects = ResourceMain.IDS_LIST_ALL_PROJECTS;

        //Dictionary of Hub(Name) ,  Project Name, Project(Guid), 
        private Dictionary<string, Dictionary<string, List<Autodesk.ProcessPower.P360.Data.ProjectInfo>>>
            _HubProjectProjects = new Dictionary<string, Dictionary<string, List<Autodesk.ProcessPower.P360.Data.ProjectInfo>>>();

        /// <summary>
        /// Null until a row is chosen or the getter finds the associated project.
        /// </summary>
        private Autodesk.ProcessPower.P360.Data.ProjectInfo _SelectedProject;

        private System.Windows.Visibility _NoProjectErrVisibility = System.Windows.Visibility.Hidden;

        /// <summary>
        /// These public fields back OpeningProjectVisibility and DockPanelIsEnabled; writing the
        /// fields directly raises no change notification.
        /// </summary>
        public System.Windows.Visibility _OpeningProjectVisibility = System.Windows.Visibility.Hidden;

        public bool _DockPanelIsEnabled = true;

        public P360OpenProject_ProjectsListViewModel()
        {
            // Initial values are set through the properties, so each raises its notification even
            // though nothing is bound yet.
            NoProjectErrVisibility = System.Windows.Visibility.Hidden;
            OpeningProjectVisibility = System.Windows.Visibility.Hidden;
            DockPanelIsEnabled = true;
        }

        #region Public Properties
        /// <summary>
        /// The setter raises the three derived list names rather than its own, so bound lists
        /// re-read the new dictionary; changes made to the dictionary in place raise nothing.
        /// </summary>
        public Dictionary<string, Dictionary<string, List<Autodesk.ProcessPower.P360.Data.ProjectInfo>>> HubsProjectsDocProjects
        {
            get { return _HubProjectProjects; }
            set
            {
                _HubProjectProjects = value;
                this.RaisePropertyChanged("HubsList");
                this.RaisePropertyChanged("A360ProjectsList");
                this.RaisePropertyChanged("ProjectsList");

            }
        }

        /// <summary>
        /// Made visible by the dialog when the grouping it built is empty.
        /// </summary>
        public System.Windows.Visibility NoProjectErrVisibility
        {
            get { return _NoProjectErrVisibility; }
            set
            {
                _NoProjectErrVisibility = value;
                this.RaisePropertyChanged("NoProjectErrVisibility");
            }
        }

        /// <summary>
        /// List of hubs for hub1 gird
        /// Available hubs per filter if any
        /// </summary>
        public ObservableCollection<string> HubsList
        {
            get
            {
                ObservableCollection<string> listhubs = new ObservableCollection<string>();
                listhubs.Add(AllHubs);
                foreach (string hub in HubsProjectsDocProjects.Keys)
                {
                    listhubs.Add(hub);
                }
                if (listhubs.Count > 0)
                {
                    // Each read sets SelectedHub to the all-hubs entry, which raises
                    // A360ProjectsList and so cascades into a fresh project filter.
                    SelectedHub = listhubs[0];
                }

                return listhubs;
            }
        }

        /// <summary>
        /// Available selected hub for hub1 gird
        /// </summary>
        public string SelectedHub
        {
            get { return _SelectedHub; }
            set
            {
                // Changing the hub raises only the A360 project list; ProjectsList is refreshed
                // when that list's getter resets SelectedA360Project.
                _SelectedHub = value;
                this.RaisePropertyChanged("A360ProjectsList");
            }
        }

        /// <summary>
        /// List of Projects for Project filter
        /// Available projects per filter and selected hub if any
        ///  if Selected hub = all then show all BIM360 projects
        ///     it = HubsProjectsDocProjects[SelectedHub]
        /// </summary>
        public ObservableCollection<string> A360ProjectsList
        {
            get
            {
                ObservableCollection<string> listA360Projects = new ObservableCollection<string>();
                listA360Projects.Add(AllA360Projects);
                // Example: with hub H1 holding P1 and P2 and hub H2 holding P1, the all-hubs
                // choice yields "all", P1, P2, P1, repeating names found in several hubs; choosing
                // H2 yields "all", P1; a hub not in the dictionary yields only "all".
                if (HubsProjectsDocProjects != null && !string.IsNullOrEmpty(SelectedHub))
                {
                    if (string.Compare(SelectedHub, AllHubs, true) == 0)
                    {
                        foreach (var hub in HubsProjectsDocProjects.Keys)
                        {
                            foreach (string project in HubsProjectsDocProjects[hub].Keys)
                            {
                                listA360Projects.Add(project);
                            }
                        }
                    }
                    else
                    {
                        if (HubsProjectsDocProjects.ContainsKey(SelectedHub))
                        {
                            foreach (string project in HubsProjectsDocProjects[SelectedHub].Keys)
                            {
                                listA360Projects.Add(project);
                            }
                        }
                    }
                }
                if (listA360Projects.Count > 0)
                {
                    // Each read resets the project filter to the all-projects entry, which raises
                    // ProjectsList; SelectedA360Project is then raised so the view shows that
                    // selection.
                    SelectedA360Project = listA360Projects[0];
                }
                RaisePropertyChanged("SelectedA360Project");

                return listA360Projects;
            }
        }

        /// <summary>
        /// Available selected A360Project for project filter
        /// </summary>
        public string SelectedA360Project
        {
            get { return _SelectedA360Project; }
            set
            {
                _SelectedA360Project = value;
                this.RaisePropertyChanged("ProjectsList");
            }
        }

        public void SetAssociatedProjectInfo()
        {
            if (ClientApp.HostApp == null)
            {
                return;
            }

            // Only projects in ProjectsList under the current filters are searched, matched by Id;
            // with no host, no associated id or no match, SelectedProject stays null.
            string associatedProjectId = ClientApp.HostApp.GetAssociatedPnIdProjectId();
            if (string.IsNullOrEmpty(associatedProjectId))
            {
                return;
            }
            foreach (var prj in ProjectsList)
            {
                if (associatedProjectId == prj.Id)
                {
                    SelectedProject = prj;
                    return;
                }
            }
        }

        /// <summary>
        /// Projects matching the selected hub and A360 project
        /// </summary>
        public ObservableCollection<Autodesk.ProcessPower.P360.Data.ProjectInfo> ProjectsList
        {
            get
            {
                ObservableCollection<Autodesk.ProcessPower.P360.Data.ProjectInfo> listProjects = new ObservableCollection<Autodesk.ProcessPower.P360.Data.ProjectInfo>();
                // Nothing is listed until both filters are set; with both at "all", every plant
                // project of every hub is listed.
                if (HubsProjectsDocProjects != null && !string.IsNullOrEmpty(SelectedHub) && !string.IsNullOrEmpty(SelectedA360Project))
                {
                    if (string.Compare(SelectedA360Project, AllA360Projects, true) == 0)
                    {
                        if (string.Compare(SelectedHub, AllHubs, true) == 0)
                        {
                            // all hubs,all projects
                            foreach (var a360prj in HubsProjectsDocProjects.Values)
                            {
                                foreach (var prj in a360prj.Values)
                                {
                                    foreach (var p in prj)
                                    {
                                        listProjects.Add(p);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // selected hubs,all projects
                            foreach (var prj in HubsProjectsDocProjects[SelectedHub].Values)
                            {
                                foreach (var p in prj)
                                {
                                    listProjects.Add(p);
                                }
                            }
                        }
                    }
                    else
                    {
                        // selected project name
                        if (string.Compare(SelectedHub, AllHubs, true) == 0)
                        {
                            // With all hubs and a named project, every hub holding that name
                            // contributes its projects.
                            foreach (var hubs in HubsProjectsDocProjects.Values) // projects hub
                            {
                                if (hubs.ContainsKey(SelectedA360Project)) // at the selected project
                                {
                                    foreach (var aproject in hubs[SelectedA360Project]) // each alternative project
                                    {
                                        listProjects.Add(aproject);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A named hub with a named project reads that single list directly, so
                            // both names must be keys in the dictionary.
                            foreach (var p in HubsProjectsDocProjects[SelectedHub][SelectedA360Project])
                            {
                                listProjects.Add(p);
                            }
                        }
                    }
                }
                return listProjects;
            }
        }

        /// <summary>
        /// Selected project for projects list grid.
        /// </summary>
        public Autodesk.ProcessPower.P360.Data.ProjectInfo SelectedProject
        {
            get
            {
                // The getter itself may select the host's associated project, so a read can raise
                // SelectedProject; the lookup is retried on every read while the value is still
                // null.
                if (_SelectedProject == null)
                {
                    SetAssociatedProjectInfo();
                }
                return _SelectedProject;
            }
            set
            {
                _SelectedProject = value;
                RaisePropertyChanged("SelectedProject");
            }
        }

        public System.Windows.Visibility OpeningProjectVisibility
        {
            get { return _OpeningProjectVisibility; }
            set
            {
                _OpeningProjectVisibility = value;
                this.RaisePropertyChanged("OpeningProjectVisibility");
            }
        }

        /// <summary>
        /// Set to false by the dialog while a project opens, then back to true when the open worker
        /// completes.
        /// </summary>
        public bool DockPanelIsEnabled
        {
            get { return _DockPanelIsEnabled; }
            set
            {
                _DockPanelIsEnabled = value;
                this.RaisePropertyChanged("DockPanelIsEnabled");
            }
        }

        #endregion

        /// <summary>
        /// Move to next page when Next button is invoked
        /// </summary>
        /// <param name="obj">command parameter passed in</param>
        public override void MoveToNextScreen(object obj)
        {
            // The dialog view model treats this PropertyChanged name as the Next command and
            // starts opening SelectedProject.
            RaisePropertyChanged("MoveToNextScreen");
        }

        /// <summary>
        /// Help button invocation
        /// </summary>
        /// <param name="obj">command parameter passed in</param>
        public override void HelpInvoked(object obj)
        {
            // The dialog view model handles this PropertyChanged name as a help request.
            RaisePropertyChanged("HelpInvoked");
        }
    }
}
