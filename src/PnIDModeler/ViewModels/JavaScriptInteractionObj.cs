using System;
using System.Threading;
using CefSharp.Wpf;

namespace PnIDModeler.ViewModels
{
    /// <summary>
    /// Bridge between the viewer page (LMVViewer.html) and the parts list. The add-in calls the
    /// page's selectNode, zoomToNode and changeDrawing functions; the page calls objectSelected
    /// on the object registered as "winformObj". It keeps no WPF-typed field, so it can be made
    /// where WPF does not run.
    /// </summary>
    public class JavaScriptInteractionObj
    {
        private readonly PartsListViewModel m_partsListViewModel;
        private readonly SynchronizationContext m_uiContext;
        private Action<string> m_runScript;

        public JavaScriptInteractionObj(PartsListViewModel partsListViewModel)
        {
            m_partsListViewModel = partsListViewModel;
            m_uiContext = SynchronizationContext.Current;
        }

        /// <summary>
        /// URN of the drawing the viewer was last asked to show.
        /// </summary>
        public string NewUrn { get; private set; }

        public void SetChromeBrowser(ChromiumWebBrowser browser)
        {
            m_runScript = script =>
            {
                if (browser.IsBrowserInitialized)
                    browser.ExecuteScriptAsync(script);
            };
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
        /// Called by the page, on the browser's thread, when the user picks an object in the
        /// drawing; the part is placed on the thread that made this object.
        /// </summary>
        public void objectSelected(string handle)
        {
            if (m_uiContext != null)
                m_uiContext.Send(state => m_partsListViewModel.PlacePartFromHandle(handle), null);
            else
                m_partsListViewModel.PlacePartFromHandle(handle);
        }

        private static string ToArray(string handles)
        {
            return string.IsNullOrEmpty(handles) ? "[]" : handles;
        }

        private void RunScript(string script)
        {
            m_runScript?.Invoke(script);
        }
    }
}
