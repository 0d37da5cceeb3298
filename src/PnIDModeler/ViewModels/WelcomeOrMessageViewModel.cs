using System.Windows;
using System.Windows.Media.Imaging;

namespace PnIDModeler.ViewModels
{
    /// <summary>
    /// The welcome screen or a screen with a message that helps the user to use the application.
    /// </summary>
    public class WelcomeOrMessageViewModel : ModelingViewModel
    {
        public WelcomeOrMessageViewModel()
        {
        }

        /// <summary>
        /// Revit file name that associates with the current AutoCAD drawing file.
        /// </summary>
        public string AssociatedProjectName
        {
            get
            {
                // Bindings get an empty string rather than null when there is no host app.
                string associatedProjectName = string.Empty;
                if (ClientApp.HostApp != null)
                {
                    associatedProjectName = ClientApp.HostApp.GetAssociatedProjectName();
                }
                return associatedProjectName;
            }
        }

        /// <summary>
        ///  Indicates who has C4R entitlement.
        /// </summary>
        public bool HasC4REntitlement
        {
            get
            {
                Autodesk.Revit.AdWebServicesBase instance = Autodesk.Revit.AdWebServicesBase.GetInstance();
                // No session, or an expired login, counts as entitled, so the screen shows the
                // enabled state until a signed-in check can fail.
                if (instance == null || !instance.IsLoggedIn() || instance.IsLoginExpired())
                    return true;
                // When the dockable window is hidden, the entitlement query is skipped and the
                // result is true.
                if (!ClientApp.HostApp.IsDockableWindowVisible())
                    return true;
                return ClientApp.HostApp.HasEntitlement();
            }
        }

        /// <summary>
        /// Determines whether the Truth TOTE needs to show/hide
        /// </summary>
        public Visibility CollapsedIfNoAssociatePrjAndC4R
        {
            get
            {
                // Collapsed only when both checks fail; either an associated project or the
                // entitlement keeps it visible.
                if (HasAssociatedProject == false && HasC4REntitlement == false)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Determines the color of teh "Let's Get Started" button
        /// </summary>
        public string ButtonBackground
        {
            // Follows HasC4REntitlement, so it changes whenever the sign-in or window-visibility
            // rules change.
            get { return HasC4REntitlement == true ? ("#3179a9") : ("#d3d3d3"); }
        }

        public string ThumbnailImageOpacity
        {
            get { return HasC4REntitlement == true ? ("1") : ("0.4"); }
        }

        /// <summary>
        /// Determines whether to show C4R Entitlement Error message
        /// </summary>
        public Visibility C4REntitlementErrorVisibility
        {
            get { return HasC4REntitlement == true ? (Visibility.Collapsed) : (Visibility.Visible); }
        }

        /// <summary>
        /// Placeholder thumbnail image that associates with the the current AutoCAD drawing file.
        /// </summary>
        public BitmapImage AssociatedProjectImage
        {
            get
            {
                // Null when no project is associated or there is no host app, so the image binding
                // shows nothing.
                if (HasAssociatedProject == true)
                {
                    if (ClientApp.HostApp != null)
                    {
                        return ClientApp.HostApp.GetAssociatedProjectImage();
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Check whether the current AutoCAD drawing file has been associated with a Revit file or not.
        /// </summary>
        public bool HasAssociatedProject
        {
            get
            {
                if (ClientApp.HostApp != null)
                {
                    string associatedProjID = ClientApp.HostApp.GetAssociatedPnIdProjectId();
                    // A null or empty project id both count as having no associated project.
                    if (!string.IsNullOrEmpty(associatedProjID))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                return false;
            }
        }

        public override void MoveToNextScreen(object obj)
        {
            if (ClientApp.HostApp != null)
            {
                ClientApp.HostApp.invokeOpenProjectDialog(true);
            }
        }

        public override void MoveToHomeScreen(object obj)
        {
            // This method does not do anything because  this is the welcome screen and the user is already at the Home Screen.
        }

        public override void MoveToLinesScreen(object obj)
        {
            // This method does not do anything because  this is the welcome screen and the user is already at the Home Screen.
        }
        public override void InvalidateView()
        {
            // Only these three properties are re-read by bindings after a change in sign-in or
            // entitlement.
            RaisePropertyChanged("ButtonBackground");
            RaisePropertyChanged("C4REntitlementErrorVisibility");
            RaisePropertyChanged("HasC4REntitlement");
        }

    }
}
