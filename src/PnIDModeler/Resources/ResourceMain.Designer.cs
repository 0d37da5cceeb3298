namespace PnIDModeler.Resources
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly-typed access to the localized strings in ResourceMain.resx.
    /// </summary>
    public class ResourceMain
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal ResourceMain()
        {
        }

        /// <summary>
        /// The cached ResourceManager over the embedded PnIDModeler.Resources.ResourceMain table.
        /// </summary>
        public static ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new ResourceManager("PnIDModeler.Resources.ResourceMain", typeof(ResourceMain).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Overrides the current thread's UI culture for lookups through this class.
        /// </summary>
        public static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Close
        /// </summary>
        public static string Close
        {
            get
            {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Request to Join Project
        /// </summary>
        public static string ErrorMSGJoinProject
        {
            get
            {
                return ResourceManager.GetString("ErrorMSGJoinProject", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Learn More
        /// </summary>
        public static string ErrorMSGLearnMore
        {
            get
            {
                return ResourceManager.GetString("ErrorMSGLearnMore", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to All Hubs
        /// </summary>
        public static string IDS_LIST_ALL_HUBS
        {
            get
            {
                return ResourceManager.GetString("IDS_LIST_ALL_HUBS", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to All Projects
        /// </summary>
        public static string IDS_LIST_ALL_PROJECTS
        {
            get
            {
                return ResourceManager.GetString("IDS_LIST_ALL_PROJECTS", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Listing the projects was canceled.
        /// </summary>
        public static string IDS_LIST_PROJECT_CANCEL
        {
            get
            {
                return ResourceManager.GetString("IDS_LIST_PROJECT_CANCEL", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to The projects could not be listed.
        /// </summary>
        public static string IDS_LIST_PROJECT_ERROR
        {
            get
            {
                return ResourceManager.GetString("IDS_LIST_PROJECT_ERROR", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to You do not have permission to access this project. Ask the project administrator for access.
        /// </summary>
        public static string IDS_OOPS_MORE_INFO_FORBIDDEN
        {
            get
            {
                return ResourceManager.GetString("IDS_OOPS_MORE_INFO_FORBIDDEN", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Opening the project was canceled.
        /// </summary>
        public static string IDS_OPEN_PROJECT_CANCEL
        {
            get
            {
                return ResourceManager.GetString("IDS_OPEN_PROJECT_CANCEL", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to The project was not opened. Select a project to try again.
        /// </summary>
        public static string IDS_OPEN_PROJECT_CANCEL_MORE_INFO
        {
            get
            {
                return ResourceManager.GetString("IDS_OPEN_PROJECT_CANCEL_MORE_INFO", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to The project was opened.
        /// </summary>
        public static string IDS_OPEN_PROJECT_SUCCESS
        {
            get
            {
                return ResourceManager.GetString("IDS_OPEN_PROJECT_SUCCESS", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to You can now work with the project's P&amp;ID data.
        /// </summary>
        public static string IDS_OPEN_PROJECT_SUCCESS_MORE_INFO
        {
            get
            {
                return ResourceManager.GetString("IDS_OPEN_PROJECT_SUCCESS_MORE_INFO", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Oops! Something went wrong.
        /// </summary>
        public static string IDS_PROJECT_OOPS
        {
            get
            {
                return ResourceManager.GetString("IDS_PROJECT_OOPS", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to There are no projects in this hub that you can access. Ask a project administrator to add you to a project.
        /// </summary>
        public static string NoBIM360ProjectErrorDetail
        {
            get
            {
                return ResourceManager.GetString("NoBIM360ProjectErrorDetail", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to No projects found
        /// </summary>
        public static string NoBIM360ProjectErrorTitle
        {
            get
            {
                return ResourceManager.GetString("NoBIM360ProjectErrorTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Your account does not have an entitlement for this feature. Contact your administrator to get access.
        /// </summary>
        public static string NoEntitlementDetail
        {
            get
            {
                return ResourceManager.GetString("NoEntitlementDetail", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to No entitlement
        /// </summary>
        public static string NoEntitlementTitle
        {
            get
            {
                return ResourceManager.GetString("NoEntitlementTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Your account is not a member of any hub. Ask a hub administrator to invite you.
        /// </summary>
        public static string NoHubErrorDetail
        {
            get
            {
                return ResourceManager.GetString("NoHubErrorDetail", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to No hubs found
        /// </summary>
        public static string NoHubErrorTitle
        {
            get
            {
                return ResourceManager.GetString("NoHubErrorTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to You do not have permission to open this project. Request to join it from the project administrator.
        /// </summary>
        public static string NoPermissionDetail
        {
            get
            {
                return ResourceManager.GetString("NoPermissionDetail", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to No permission
        /// </summary>
        public static string NoPermissionTitle
        {
            get
            {
                return ResourceManager.GetString("NoPermissionTitle", resourceCulture);
            }
        }
    }
}
