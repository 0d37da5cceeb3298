#region namespace
#endregion

namespace PnIDModeler
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using ViewModels;
    using UIFramework;

    /// <summary>
    /// Implement LineSelection Environment screen.
    /// </summary>
    public partial class ESW_LineSelection : UserControl
    {
        /// <summary>
        /// If the XAML fails to load, a message box is shown and the control is left partly built
        /// instead of the exception propagating.
        /// </summary>
        public ESW_LineSelection()
        {
            try
            {
                InitializeComponent();
            }
            catch
            {
                MessageBox.Show("Something wrong here...");
            }
        }

        /// <summary>
        /// mouse event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void HandleDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // As on the drawing screen, the command runs here and again through the Click raised
            // on Button_Next.
            LineSelectionViewModel lsVM = (LineSelectionViewModel)this.DataContext;
            lsVM.NextScreenCommand.Execute(null);

            // invoke button click event
            Button_Next.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
        }

        private void SearchTextBox_Search(object sender, RoutedEventArgs e)
        {
            // An empty keyword clears the filter so every line shows again.
            if (string.IsNullOrEmpty(mSearchTextBox.Text))
            {
                Search(string.Empty);
                return;
            }
            Search(mSearchTextBox.Text);
        }

        /// <summary>
        /// Search and Filter
        /// </summary>
        /// <param name="name">The keyword for fitering drawing inforamtion</param>
        private void Search(string name)
        {
            // The keyword is stored even when there is no DataContext, so the shared SearchText
            // can change while no filter is applied.
            SearchText.setSearchText(name);
            LineSelectionViewModel vm = (LineSelectionViewModel)this.DataContext;
            if (vm == null)
            {
                return;
            }
            ICollectionView view = CollectionViewSource.GetDefaultView(vm.LineCollection);
            if (view != null)
            {
                // Unlike the drawing screen, an empty keyword here removes the filter instead of
                // hiding every item.
                if (string.IsNullOrEmpty(name))
                    view.Filter = null;
                else view.Filter = o => { return SearchText.satisfySearch(((LineInfoViewModel)o).LineTag); };
            }
        }

        /// <summary>
        /// Calls when the drawing has been changed, because the old view
        /// MUST BE NULL.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListView_LineList_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs when the drawing changes. LineCollection is nulled first, so the view lookup
            // gets the list rebuilt for the displayed drawing and its filter is reset.
            LineSelectionViewModel vm = (LineSelectionViewModel)this.DataContext;
            if (vm == null) return;
            vm.LineCollection = null;
            SearchText.clearSearchText();
            ICollectionView view = CollectionViewSource.GetDefaultView(vm.LineCollection);
            if (view != null) view.Filter = null;
        }

        /// <summary>
        /// Scrolling down the exsisted line.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListView_LineList_Loaded(object sender, RoutedEventArgs e)
        {
            // Brings an already selected line into view when the list first loads.
            ListView_LineList.ScrollIntoView(ListView_LineList.SelectedItem);
        }

        /// <summary>
        /// Set focus to the panel.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LineSelectionViewLoaded(object sender, RoutedEventArgs e)
        {
            // Gives keyboard focus to the panel once it is loaded.
            this.Focus();
        }
    }
}
