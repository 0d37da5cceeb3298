// Stand-in for the host's sign-in service (Autodesk.Revit.AdWebServicesBase): always signed in
// against the production server, handing out a fixed access token.
namespace Autodesk.Revit
{
    public class AdWebServicesBase
    {
        private static readonly AdWebServicesBase s_instance = new AdWebServicesBase();

        /// <summary>The host's single sign-in session; never null here.</summary>
        public static AdWebServicesBase GetInstance()
        {
            return s_instance;
        }

        /// <summary>False: the session uses the production server.</summary>
        public bool IsUsingStagingServer()
        {
            return false;
        }

        /// <summary>The token that requests are signed with: a fixed stand-in value.</summary>
        public string GetOAuth2AccessToken()
        {
            return "stand-in-access-token";
        }

        public bool IsLoggedIn()
        {
            return true;
        }

        public bool IsLoginExpired()
        {
            return false;
        }
    }
}
