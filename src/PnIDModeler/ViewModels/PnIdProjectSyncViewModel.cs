/*
 * Supplies the project sync screen with the associated project's name, image and existence, each
 * read from ClientApp.HostApp on every access. It also holds a SyncProgress value that notifies
 * bound views when set. The navigation and invalidation overrides do nothing.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Media.Imaging;
using PnIDModeler.Models;

namespace PnIDModeler.ViewModels
{
    public class PnIdProjectSyncViewModel : ModelingViewModel
    {
        private int _SyncProgress;
        public PnIdProjectSyncViewModel()
        {
        }

        /// <summary>
        /// Empty string when there is no host.
        /// </summary>
        public string AssociatedProjectName {
            get
            {
                string associatedProjectName = string.Empty;
                if (ClientApp.HostApp != null)
                {
                    associatedProjectName = ClientApp.HostApp.GetAssociatedProjectName();
                }
                return associatedProjectName;
            }
        }

        /// <summary>
        /// Raises a change notification on every set, even when the value is unchanged.
        /// </summary>
        public int SyncProgress
        {
            get
            {
                return _SyncProgress;
            }
            set 
            {
                _SyncProgress = value;
                RaisePropertyChanged("SyncProgress");
            }
        
        }
        /// <summary>
        /// Null unless HasAssociatedProject is true and a host is present; the host supplies the
        /// image.
        /// </summary>
        public BitmapImage AssociatedProjectImage
        {
            get
            {
                if (HasAssociatedProject && ClientApp.HostApp != null)
                {
                    return ClientApp.HostApp.GetAssociatedProjectImage();
                }
                return null;
            }
        }
        /// <summary>
        /// True only when a host exists and its associated project id is neither null nor empty.
        /// </summary>
        public bool HasAssociatedProject
        {
            get
            {
                if (ClientApp.HostApp != null)
                {
                    if (!String.IsNullOrEmpty(ClientApp.HostApp.GetAssociatedPnIdProjectId()))
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }
        }

        #region " Methodes "
        public override void MoveToNextScreen(object obj)
        {

        }

        public override void MoveToHomeScreen(object obj)
        {

        }

        public override void MoveToLinesScreen(object obj)
        {
        }

        public override void InvalidateView()
        {
        }
        #endregion
    }
}
