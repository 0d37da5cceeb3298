/*
 * Hosts a CefSharp Chromium browser beside a list panel and wires it to the current viewer view
 * model. On construction, the browser is given the view model's JavaScript interactor, which is
 * registered for page script under the name winformObj. The browser instance is also kept in a
 * static field returned by getBrowserView. Once Chromium reports it is initialized, a local HTML
 * viewer chosen by the authentication server is loaded. Size changes switch the grid between
 * side-by-side and stacked layouts, Alt+Left steps back through the panels, and unloading disposes
 * the browser.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using PnIDModeler.ViewModels;
using CefSharp.Wpf;

namespace PnIDModeler
{
    /// <summary>
    /// Interaction logic for ESW_ViewerPanel.xaml
    /// </summary>
    public partial class ESW_ViewerPanel : UserControl
    {
        /// <summary>
        /// Last browser wired successfully in InitializeBrowser; null until then.
        /// </summary>
        private static FrameworkElement s_browserView = null;

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ESW_ViewerPanel()
        {
            InitializeComponent();
            InitializeBrowser();
        }

        #endregion Constructor

        #region MethodsAndFunctions

        /// <summary>
        /// Initialize chromium browser
        /// </summary>
        private void InitializeBrowser()
        {
            // Any exception during wiring is caught and discarded, so the constructor still
            // completes, possibly leaving the browser without the JavaScript bridge.
            try
            {
                // The bridge is wired only when the current page is a ViewerPanelViewModel;
                // otherwise the browser stays unconnected and the static field keeps its previous
                // value.
                ViewerPanelViewModel viewerVM = ClientApp.ModelerViewModel.CurrentPage as ViewerPanelViewModel;
                if (viewerVM == null)
                {
                    return;
                }
                var jsObj = viewerVM.JavaScriptInteractor;
                jsObj.SetChromeBrowser(BrowserView);

                // Pass the C# object to be shared in Javascript
                BrowserView.RegisterJsObject("winformObj", jsObj);

                // Save the BrowserView
                s_browserView = BrowserView;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// loads the view
        /// </summary>
        private void loadBrowserView()
        {
            // load the static html for viewer

            string viewerFile = null;
            // Production and staging map to different HTML files. For any other server, viewerFile
            // stays null, File.Exists returns false and the error box shows an empty path.
            if (AdWebServices.AuthenticationServer == Server.ProductionServer)
                viewerFile = Utils.GetPluginPath("LMVViewer.html");

            else if (AdWebServices.AuthenticationServer == Server.StagingServer)
                viewerFile = Utils.GetPluginPath("LMVViewer_Staging.html");

            if (File.Exists(viewerFile))
            {
                BrowserView.Load(viewerFile);
            }
            else
            {
                MessageBox.Show("Unable to load viewer file from " + viewerFile, "Error!");
            }
        }

        /// <summary>
        /// event handler for "IsBrowserInitializedChanged"
        /// </summary>
        private void BrowserView_IsBrowserInitializedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The event also fires when the value changes to false; only the change to initialized
            // loads the page.
            if (!BrowserView.IsBrowserInitialized)
                return;
            loadBrowserView();
        }

        /// <summary>
        /// key down event handler
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            //because we don't have access to "Back" command,
            //we decided to use <alt + left> from systemkey
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Alt && e.SystemKey == Key.Left)
            {
                // Back goes from line selection to the home screen and from the parts list to the
                // lines screen; on any other panel the key is left unhandled.
                ViewerPanelViewModel viewModel = ClientApp.ModelerViewModel.CurrentPage as ViewerPanelViewModel;
                if (viewModel == null)
                {
                    return;
                }

                if (viewModel.CurrentPanel is LineSelectionViewModel)
                {
                    viewModel.MoveToHomeScreen(null);
                }
                else if (viewModel.CurrentPanel is PartsListViewModel)
                {
                    // lines list screen
                    viewModel.CurrentPanel.MoveToLinesScreen(null);
                }
                else
                {
                    return;
                }

                // Marked handled only after a back step, so Alt+Left does not also reach other
                // handlers.
                e.Handled = true;
            }
        }

        /// <summary>
        /// event handler for "ViewPanelLoaded"
        /// </summary>
        private void ViewPanelLoaded(object sender, RoutedEventArgs e)
        {
            // Focus is taken on load so the panel receives keyboard input such as Alt+Left.
            Focus();
        }

        /// <summary>
        /// Event handler for "ViewPanel_Unloaded".
        /// </summary>
        private void ViewPanel_Unloaded(object sender, RoutedEventArgs e)
        {
            // Dispose the WebBrowser (CEF) during unloading.
            BrowserView.Dispose();
        }

        /// <summary>
        /// changes the orientation of the panels
        /// </summary>
        private void setViewPanelOrientation(bool bHorizontal)
        {
            // The current orientation is read from the grid: a right column with positive width
            // means horizontal. Returning early when nothing changes stops each resize from
            // rewriting the layout.
            bool bWasHorizontal = Grid_Top.ColumnDefinitions[2].Width.Value > 0;
            if (bHorizontal == bWasHorizontal)
                return;

            // Pixel size given to the splitter's row or column; the unused one collapses to 0.
            int splitterSize = 4;

            // Horizontal: list in column 0 at 300 px (min 200), splitter in column 1, Grid_LVM in
            // column 2 at 2* (min 250), with rows 1 and 2 collapsed.
            if (bHorizontal)
            {
                Grid_Top.RowDefinitions[0].MinHeight = 10;
                Grid_Top.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
                Grid_Top.RowDefinitions[1].Height = new GridLength(0, GridUnitType.Pixel);
                Grid_Top.RowDefinitions[2].MinHeight = 0;
                Grid_Top.RowDefinitions[2].Height = new GridLength(0, GridUnitType.Pixel);
                Grid_Top.ColumnDefinitions[0].MinWidth = 200;
                Grid_Top.ColumnDefinitions[0].Width = new GridLength(300, GridUnitType.Pixel);
                Grid_Top.ColumnDefinitions[1].Width = new GridLength(splitterSize, GridUnitType.Pixel);
                Grid_Top.ColumnDefinitions[2].MinWidth = 250;
                Grid_Top.ColumnDefinitions[2].Width = new GridLength(2, GridUnitType.Star);

                Grid_LVM.SetValue(Grid.RowProperty, 0);
                GridSplitter_1.SetValue(Grid.RowProperty, 0);
                ContentControl_ListView.SetValue(Grid.RowProperty, 0);

                Grid_LVM.SetValue(Grid.ColumnProperty, 2);
                GridSplitter_1.SetValue(Grid.ColumnProperty, 1);
                ContentControl_ListView.SetValue(Grid.ColumnProperty, 0);
            }
            else
            {
                // Vertical: Grid_LVM in row 0 at 1*, splitter in row 1, list in row 2 at 2* (min
                // 200), with columns 1 and 2 collapsed to 0, which the width check reads back as
                // vertical.
                Grid_Top.RowDefinitions[0].MinHeight = 10;
                Grid_Top.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
                Grid_Top.RowDefinitions[1].Height = new GridLength(splitterSize, GridUnitType.Pixel);
                Grid_Top.RowDefinitions[2].MinHeight = 200;
                Grid_Top.RowDefinitions[2].Height = new GridLength(2, GridUnitType.Star);
                Grid_Top.ColumnDefinitions[0].MinWidth = 0;
                Grid_Top.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
                Grid_Top.ColumnDefinitions[1].Width = new GridLength(0, GridUnitType.Pixel);
                Grid_Top.ColumnDefinitions[2].MinWidth = 0;
                Grid_Top.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Pixel);

                Grid_LVM.SetValue(Grid.RowProperty, 0);
                GridSplitter_1.SetValue(Grid.RowProperty, 1);
                ContentControl_ListView.SetValue(Grid.RowProperty, 2);

                Grid_LVM.SetValue(Grid.ColumnProperty, 0);
                GridSplitter_1.SetValue(Grid.ColumnProperty, 0);
                ContentControl_ListView.SetValue(Grid.ColumnProperty, 0);
            }
        }

        /// <summary>
        /// Adjust the grid size of the view
        /// </summary>
        private void OnViewPanelSizeChanged(object sender, SizeChangedEventArgs e)
        {
            Border border = sender as Border;
            // Horizontal while the height is under 1.2 times the width: 1000 wide by 1100 high
            // gives 1100 < 1200, so horizontal, while 1000 by 1300 gives vertical. The sender is
            // expected to be a Border.
            if (border.ActualHeight < border.ActualWidth * 1.2)
            {
                // horizontal layput
                setViewPanelOrientation(true);
            }
            else
            {
                // vertical layout
                setViewPanelOrientation(false);
            }

        }

        /// <summary>
        /// Static function to return the browser view
        /// </summary>
        public static FrameworkElement getBrowserView()
        {
            // Can return a browser from an earlier panel instance, because the field is static and
            // is only overwritten by a successful InitializeBrowser.
            return s_browserView;
        }

        #endregion MethodsAndFunctions
    }
}
