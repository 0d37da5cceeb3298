using System.Windows;
using CefSharp.Wpf;

namespace PnIDModeler.ViewModels
{
    /// <summary>
    /// Bridge between the viewer page (LMVViewer.html) and the parts list. The add-in calls the
    /// page's selectNode, zoomToNode and changeDrawing functions; the page calls objectSelected
    /// on the object registered as "winformObj".
    /// </summary>
    public class JavaScriptInteractionObj
    {
        private readonly PartsListViewModel m_partsListViewModel;
        private ChromiumWebBrowser m_browser;

        public JavaScriptInteractionObj(PartsListViewModel partsListViewModel)
        {
            m_partsListViewModel = partsListViewModel;
        }

        /// <summary>
        /// URN of the drawing the viewer was last asked to show.
        /// </summary>
        public string NewUrn { get; private set; }

        public void SetChromeBrowser(ChromiumWebBrowser browser)
        {
            m_browser = browser;
        }

        public void selectNode(string handle)
        {
            RunScript(string.Format("selectNode('{0}')", handle));
        }

        /// <summary>
        /// handles is a bracketed list of quoted handles, or empty for none.
        /// </summary>
        public void zoomToNode(string handles)
        {
            RunScript(string.Format("zoomToNode({0})", ToArray(handles)));
        }

        public void changeDrawing(string urn, string handles)
        {
            NewUrn = urn;
            RunScript(string.Format("changeDrawing('{0}', {1})", urn, ToArray(handles)));
        }

        /// <summary>
        /// Called by the page when the user picks an object in the drawing.
        /// </summary>
        public void objectSelected(string handle)
        {
            if (Application.Current != null)
                Application.Current.Dispatcher.Invoke(() => m_partsListViewModel.PlacePartFromHandle(handle));
            else
                m_partsListViewModel.PlacePartFromHandle(handle);
        }

        private static string ToArray(string handles)
        {
            return string.IsNullOrEmpty(handles) ? "[]" : handles;
        }

        private void RunScript(string script)
        {
            if (m_browser != null && m_browser.IsBrowserInitialized)
                m_browser.ExecuteScriptAsync(script);
        }
    }
}
