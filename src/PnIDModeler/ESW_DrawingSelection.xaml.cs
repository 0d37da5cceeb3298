#region namespace
#endregion

namespace PnIDModeler
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using ViewModels;
    using UIFramework;
    using System.Threading;
    using System.Windows.Threading;
    using Models;

    /// <summary>
    /// Implement DrawingSelectionRevitPnId Environment screen.
    /// </summary>
    public partial class ESW_DrawingSelection : UserControl
    {

        /// <summary>
        /// Used to cancel the thread
        /// </summary>
        public static CancellationTokenSource cancelThreadCancellation = new CancellationTokenSource();

        /// <summary>
        /// constructor
        /// </summary>
        public ESW_DrawingSelection()
        {
            InitializeComponent();
        }

        /// <summary>
        /// mouse event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void HandleDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Runs the view model's next-screen command directly and then raises Click on
            // Button_Next, so the command bound to that button runs a second time.
            DrawingSelectionViewModel dsVM = (DrawingSelectionViewModel)this.DataContext;
            dsVM.NextScreenCommand.Execute(null);

            // invoke button click event
            Button_Next.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
        }

        /// <summary>
        /// drawing info double click handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Drawing_HandleDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The searched-drawing list has no Button_Next click here, so the command runs once.
            // Marking the event handled stops the double click from bubbling to outer handlers.
            DrawingSelectionViewModel dsVM = (DrawingSelectionViewModel)this.DataContext;
            dsVM.NextScreenCommand.Execute(null);
            e.Handled = true;
        }

        /// <summary>
        /// line info double click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Line_HandleDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The selected line must be stored before the drawing lookup, because the loop matches
            // drawings by its DrawingId.
            PnIdModelerContext context = PnIdModelerContext.getPnIdModelerContext();

            // The sender is a ListViewItem from the searched line list, so its DataContext is the
            // LineInfoViewModel that was clicked.
            context.SelectedLineInfo = (sender as ListViewItem).DataContext as LineInfoViewModel;

            foreach (DrawingInfoViewModel drawing in ((DrawingSelectionViewModel)this.DataContext).DrawingsList)
            {
                if (drawing.DrawingId == context.SelectedLineInfo.DrawingId)
                {
                    // Only the first drawing whose DrawingId matches is used. If none matches,
                    // SelectedDrawing and the displayed drawing stay as they were.
                    context.SelectedDrawing = drawing;

                    // Set Displayed drawing
                    foreach (ModelingViewModel modelingVM in ClientApp.ModelerViewModel.Pages)
                    {
                        // Only the first ViewerPanelViewModel page gets the drawing, and the inner
                        // break ends the search there.
                        ViewerPanelViewModel vm = modelingVM as ViewerPanelViewModel;
                        if (vm != null)
                        {
                            vm.DisplayedDrawing = drawing;
                            break;
                        }
                    } // Set Displayed drawing
                    break;
                }
            }
            // Pages[1] is taken to be a ViewerPanelViewModel whose first panel is a
            // LineSelectionViewModel. Any other page layout throws here or returns a null lsVM.
            ClientApp.ModelerViewModel.CurrentPage = ClientApp.ModelerViewModel.Pages[1];
            LineSelectionViewModel lsVM = ((ViewerPanelViewModel)ClientApp.ModelerViewModel.Pages[1]).Panels[0] as LineSelectionViewModel;
            lsVM.NextScreenCommand.Execute(null);
            e.Handled = true;
        }

        /// <summary>
        /// The search results sit in an outer ScrollViewer. Marking the preview handled and
        /// re-raising a plain MouseWheel event from the sender keeps the inner ListViews from
        /// swallowing the wheel, so the panel scrolls as a whole.
        /// </summary>
        private void SV_PreviewMouseWheel_handler(object sender, MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                // Set before raising the copy, so this handler does not process the same wheel
                // input twice.
                e.Handled = true;
                MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = MouseWheelEvent;
                eventArg.Source = sender;
                ((Control)sender).RaiseEvent(eventArg);
            }
        }

        /// <summary>
        /// view changed event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Both drawing lists and the searched list share SelectedDrawing. Any selection change
            // pushes it to the first viewer page, and a null selection clears the displayed
            // drawing.
            DrawingSelectionViewModel vm = (DrawingSelectionViewModel)this.DataContext;
            if (vm != null)
            {
                // Set Displayed drawing
                foreach (ModelingViewModel modelingVM in ClientApp.ModelerViewModel.Pages)
                {
                    ViewerPanelViewModel viewerVM = modelingVM as ViewerPanelViewModel;
                    if (viewerVM != null)
                    {
                        viewerVM.DisplayedDrawing = vm.SelectedDrawing;
                        break;
                    }
                } // Set Displayed drawing
            }
        }

        /// <summary>
        /// Get current list view
        /// </summary>
        private ListView currentListView(DrawingSelectionViewModel vm)
        {
            // Any ListViewType other than List maps to the thumbnail view.
            return vm.ListViewType == DrawingSelectionViewModel.DrawListViewType.List ?
                ListView_DrawingsList_List : ListView_DrawingsList_Thumbnail;
        }

        /// <summary>
        /// Calls when the project has been changed, because the old view MUST BE NULL.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListView_DrawingList_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the thumbnail list hooks this event. A new DataContext means a new project, so
            // search state from the previous one is dropped.
            DrawingSelectionViewModel vm = (DrawingSelectionViewModel)this.DataContext;
            if (vm == null)
            {
                return;
            }
            vm.IsSearching = false;
            // LineCollection is set to null before the view lookup, so GetDefaultView receives
            // the rebuilt list of every drawing's lines, and the filter hides them until a search.
            vm.LineCollection = null;
            mSearchTextBox.Text = "";
            SearchText.clearSearchText();
            ICollectionView view = CollectionViewSource.GetDefaultView(vm.LineCollection);
            if (view != null) view.Filter = o => { return false; };
        }

        /// <summary>
        /// Scrolling down to specified drawing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListView_DrawingsList_Loaded(object sender, RoutedEventArgs e)
        {
            ((ListView)sender).ScrollIntoView(((ListView)sender).SelectedItem);
        }

        /// <summary>
        /// Search key change handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SearchTextBox_Search(object sender, RoutedEventArgs e)
        {
            DrawingSelectionViewModel vm = (DrawingSelectionViewModel)this.DataContext;
            if (vm == null) return;
            // An empty keyword leaves search mode, showing the drawing lists again, and stores the
            // empty keyword without touching the existing filters.
            if (string.IsNullOrEmpty(mSearchTextBox.Text))
            {
                vm.IsSearching = false;
                SearchText.setSearchText(mSearchTextBox.Text);
                return;
            }
            vm.IsSearching = true;
            Search(mSearchTextBox.Text);
        }

        /// <summary>
        /// Search and Filter
        /// </summary>
        /// <param name="name">The keyword for fitering drawing inforamtion</param>
        private void Search(string name)
        {
            DrawingSelectionViewModel vm = (DrawingSelectionViewModel)this.DataContext;
            if (vm == null)
            {
                return;
            }
            // The keyword is stored before the filters are set, because the filter lambdas read it
            // through satisfySearch whenever the views refresh.
            SearchText.setSearchText(name);

            // The line results are bound in code rather than in XAML, so a replaced LineCollection
            // shows up only on the next search.
            Searched_ListView_LineList.ItemsSource = vm.LineCollection;

            // Search in lines
            ICollectionView lineView = CollectionViewSource.GetDefaultView(vm.LineCollection);
            if (lineView != null) 
            {
                // Only non-empty keywords reach this point through SearchTextBox_Search, so the
                // hide-all branch runs only on a direct call with an empty name.
                if (!string.IsNullOrEmpty(name)) 
                    lineView.Filter = o => { return SearchText.satisfySearch(((LineInfoViewModel)o).LineTag); };
                else lineView.Filter = o => { return false; };
            }

            // Search in drawings
            ICollectionView drawView = CollectionViewSource.GetDefaultView(vm.DrawingCollection);
            if (drawView != null)
            {
                if (!string.IsNullOrEmpty(name))
                    drawView.Filter = o => { return SearchText.satisfySearch(((DrawingInfoViewModel)o).DrawingName); };
                else drawView.Filter = o => { return false; };
            }
        }

        /// <summary>
        /// Changes to list view
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buton_listview_list_Click(object sender, RoutedEventArgs e)
        {
            ((DrawingSelectionViewModel)this.DataContext).ListViewType = DrawingSelectionViewModel.DrawListViewType.List;
        }

        /// <summary>
        /// Changes to thumbnail list view
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buton_listview_thumbnail_Click(object sender, RoutedEventArgs e)
        {
            ((DrawingSelectionViewModel)this.DataContext).ListViewType = DrawingSelectionViewModel.DrawListViewType.Thumbnail;
        }
    }

    /// <summary>
    /// Holds the current search keyword.
    /// </summary>
    public static class SearchText
    {
        /// <summary>
        /// Shared static state: the drawing and line selection screens both read and write this
        /// keyword.
        /// </summary>
        private static string m_text;

        public static string getSearchText()
        {
            return m_text;
        }

        public static void setSearchText(string searchText)
        {
            m_text = searchText;
        }

        public static void clearSearchText()
        {
            m_text = "";
        }

        /// <summary>
        /// Checks whether the source matches the current keyword.
        /// </summary>
        public static bool satisfySearch(string source)
        {
            // A null or whitespace source is matched as an empty candidate list instead of being
            // passed on.
            List<string> candidates = new List<string>();
            if (!string.IsNullOrWhiteSpace(source))
            {
                candidates.Add(source);
            }
            return UIFrameworkServices.TypeMatcher.Match(candidates, m_text);
        }
    }
}
