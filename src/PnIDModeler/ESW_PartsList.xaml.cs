/*
 * Handles mouse and menu events for a WPF parts list whose DataContext is a PartsListViewModel and
 * whose rows are bound to PartInfoViewModel items. Hovering a part button zooms to that part
 * through the view model's command. Hovering a mapping-status border builds a popup in code that
 * lists the class, tag and size values of a part mapped with issues. Image clicks pass the row's
 * part to ClientApp.HostApp, and the context-menu buttons only record a PartsListClickType on the
 * view model. When loaded, the control clears the selection, sets the click type to PlacePart and
 * publishes itself in a static field.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Shapes;
using PnIDModeler.ViewModels;

namespace PnIDModeler
{
    /// <summary>
    /// Interaction logic for ESW_PartsList.xaml
    /// </summary>
    public partial class ESW_PartsList : UserControl
    {
        /// <summary>
        /// Set to the most recently loaded instance in PartListViewLoaded; null until one has
        /// loaded.
        /// </summary>
        public static ESW_PartsList ThisControl;
        /// <summary>
        /// Static, so the button whose context menu last opened can be read outside this control.
        /// </summary>
        public static Button SelectedButton;

        /// <summary>
        /// One popup shared by every status border: created on the first mouse enter, its content
        /// rebuilt on each enter and closed on leave.
        /// </summary>
        private Popup _pop;

        #region Constructor

		/// <summary>
		/// constructor
		/// </summary>
		public ESW_PartsList()
        {
            InitializeComponent();
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// zooms to the part while hovering over it
        /// </summary>
        private void PartButton_MouseEnter(object sender, MouseEventArgs e)
        {
            // Returns without zooming when the source is not a Button, or when the control's or
            // the button's DataContext is not the expected view model type.
            var partButton = e.Source as Button;
            if (partButton == null)
                return;
            var hoverVm = this.DataContext as PartsListViewModel;

            if (hoverVm == null)
                return;

            var hoverPartInfo = partButton.DataContext as PartInfoViewModel;
            if (hoverPartInfo == null)
                return;

            // The command receives only the part id, not the row object.
            hoverVm.ZoomToPartCommand.Execute(hoverPartInfo.PartId);
        }

        /// <summary>
        /// Mapping status border mouse enter event
        /// </summary>
        private void MappingStatusBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            if (_pop == null)
                _pop = new Popup();

            var border = e.Source as Border;
            if (border == null)
                return;

            List<PnIdRevitPropertyMapping> errorPropList = null;
            bool bNoPnPClassName = false;

            // Only rows whose status is MappedWithIssues get a popup; any other status, or a
            // DataContext that is not a PartInfoViewModel, returns before the popup is touched.
            var partMapData = border.DataContext as PartInfoViewModel;
            if (partMapData != null)
            {
                if (partMapData.MappingStatus == PartStatus.MappedWithIssues)
                {
                    errorPropList = partMapData.MappingStatusElaboration;
                    // A null or empty elaboration list is read as the P&ID class not being mapped,
                    // which switches the popup to a single red message with no value row.
                    if (errorPropList == null || errorPropList.Count < 1)
                        bNoPnPClassName = true;
                }
                else
                    return;
            }
            else
                return;

            // Reaching the popup needs either a non-empty mismatch list or the class-not-mapped
            // flag.
            if (errorPropList == null || errorPropList.Count == 0)
            {
                if (!bNoPnPClassName) return;
            }

            // Placed relative to the border and shifted 295 pixels left and 10 down, so the
            // callout appears beside the border on its left side.
            _pop.PlacementTarget = sender as Border;
            _pop.AllowsTransparency = true;
            _pop.PopupAnimation = PopupAnimation.Fade;
            _pop.Placement = PlacementMode.Relative;
            _pop.HorizontalOffset = -295;
            _pop.VerticalOffset = 10;

            //popup parent path
            var popupPath = new Path();
            popupPath.Fill = Brushes.White;
            popupPath.Stretch = Stretch.Fill;
            popupPath.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#804a4a4a"));
            popupPath.StrokeThickness = 2;
            popupPath.HorizontalAlignment = HorizontalAlignment.Stretch;
            popupPath.VerticalAlignment = VerticalAlignment.Stretch;
            // The outline is a rectangle with a triangular point on its right edge (x 280 to 290,
            // y 20 to 40); Stretch.Fill scales it to the size the grid gives the text panel, so
            // these numbers set proportions, not pixels.
            popupPath.Data = Geometry.Parse("M0,0 L0,80 280,80 280,40 290,30 280,20 280,0 z");

            //on hover label
            var errorLabel = new Label();
            if (bNoPnPClassName)
            {
                var tb = new TextBlock();
                tb.Text = "The P&ID class isn't mapped.";
                tb.Foreground = Brushes.Red;
                tb.TextWrapping = TextWrapping.Wrap;
                errorLabel.Content = tb;
            }
            else
            {
                errorLabel.Content = "Revit part does not match:";
                // Pipe-line rows get wording that refers to one of several pipes instead of a
                // single part.
                if (partMapData.RowType == PartRowType.PipeLines)
                    errorLabel.Content = "One of Revit pipes does not match:";
                errorLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4a4a4a"));
            }

            errorLabel.Margin = new Thickness(0, 0, 10, 5);
            errorLabel.FontFamily = new FontFamily("SegoeUI");
            errorLabel.FontSize = 11;
            errorLabel.MaxWidth = 280;
            errorLabel.HorizontalAlignment = HorizontalAlignment.Stretch;
            DockPanel.SetDock(errorLabel, Dock.Top);
            errorLabel.HorizontalAlignment = HorizontalAlignment.Center;
            errorLabel.VerticalAlignment = VerticalAlignment.Top;

            var clickToView = new Label();
            clickToView.Content = "Click to view part in model";
            clickToView.Margin = new Thickness(0, 5, 10, 0);
            clickToView.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#9b9b9b"));
            clickToView.FontFamily = new FontFamily("SegoeUI");
            clickToView.FontSize = 10;
            errorLabel.MaxWidth = 280;
            DockPanel.SetDock(clickToView, Dock.Bottom);
            clickToView.HorizontalAlignment = HorizontalAlignment.Center;
            clickToView.VerticalAlignment = VerticalAlignment.Bottom;

            // Horizontal row that collects the class icon, the size and the class value.
            var ObjectSP = new StackPanel();
            ObjectSP.Orientation = Orientation.Horizontal;
            ObjectSP.HorizontalAlignment = HorizontalAlignment.Center;

            var popDP = new DockPanel(); // Parent Docker
            popDP.LastChildFill = true;
            popDP.Margin = new Thickness(2);
            popDP.HorizontalAlignment = HorizontalAlignment.Center;
            popDP.VerticalAlignment = VerticalAlignment.Stretch;
            // Docking order matters: the title docks top and the hint docks bottom before the
            // value row is added, so the value row, as the last child, fills the remaining space
            // because LastChildFill is true.
            popDP.Children.Add(errorLabel);
            popDP.Children.Add(clickToView);
            // The value row is left out when the class itself is unmapped, since there are no
            // property values to show.
            if (!bNoPnPClassName)
                popDP.Children.Add(ObjectSP);

            bool bClassMapping = false;
            // A null list is replaced by an empty one so the loop is skipped; names are matched
            // case-insensitively, and names other than PnPClassName, Tag and Size are ignored.
            foreach (var propMapping in errorPropList ?? new List<PnIdRevitPropertyMapping>())
            {
                if (string.Compare(propMapping.PnIDPropertyName, "PnPClassName", true) == 0)
                {
                    string valueAttr = propMapping.PnIDPropertyValue;
                    string valueBip = propMapping.RevitBuiltInParamActualValue;

                    // A class entry with no Revit value adds nothing; an icon is added only when
                    // the P&ID value is present and marked as a mismatch.
                    if (!string.IsNullOrEmpty(valueBip))
                    {
                        if (!string.IsNullOrEmpty(valueAttr) && propMapping.PropertyMismatch)
                        {
                            var partConverter = new PartTypeToImageSourceConverter();
                            // The converter is called with only the value; target type, parameter
                            // and culture are passed as null.
                            var partImageSource = partConverter.Convert(valueAttr, null, null, null) as string;
                            if (!string.IsNullOrEmpty(partImageSource))
                            {
                                var iconImage = new Image();
                                // The image path comes from the converter as a URI string
                                // relative to this view; an empty result means no icon.
                                var iconImageSource = new BitmapImage(new Uri(BaseUriHelper.GetBaseUri(this), partImageSource));
                                iconImage.Source = iconImageSource;
                                iconImage.Height = 30;
                                iconImage.Width = 30;
                                iconImage.Stretch = Stretch.Uniform;
                                iconImage.Margin = new Thickness(0, 0, 5, 0);
                                ObjectSP.Children.Insert(0, iconImage);
                                // Records that the icon occupies index 0, so a Size label goes
                                // after it.
                                bClassMapping = true;
                            }
                        }

                        var partLbl = new TextBlock();
                        partLbl.Text = valueBip;
                        // Red marks a mismatched value and black a matching one; the tag and size
                        // labels use the same rule.
                        if (propMapping.PropertyMismatch)
                            partLbl.Foreground = Brushes.Red;
                        else
                            partLbl.Foreground = Brushes.Black;
                        partLbl.FontFamily = new FontFamily("SegoeUI");
                        partLbl.FontWeight = FontWeights.SemiBold;
                        partLbl.FontSize = 10;
                        partLbl.MaxWidth = 220;
                        partLbl.HorizontalAlignment = HorizontalAlignment.Center;
                        partLbl.VerticalAlignment = VerticalAlignment.Center;
                        partLbl.Margin = new Thickness(5, 0, 10, 0);
                        partLbl.TextTrimming = TextTrimming.CharacterEllipsis;
                        // Appended at the end, after any icon and size label already present.
                        ObjectSP.Children.Insert(ObjectSP.Children.Count, partLbl);
                    }
                }
                else if (string.Compare(propMapping.PnIDPropertyName, "Tag", true) == 0)
                {
                    var partTagLbl = new TextBlock();
                    partTagLbl.Text = propMapping.RevitBuiltInParamActualValue;
                    if (propMapping.PropertyMismatch)
                        partTagLbl.Foreground = Brushes.Red;
                    else
                        partTagLbl.Foreground = Brushes.Black;
                    partTagLbl.FontFamily = new FontFamily("SegoeUI");
                    partTagLbl.FontWeight = FontWeights.SemiBold;
                    partTagLbl.FontSize = 10;
                    partTagLbl.MaxWidth = 250;
                    partTagLbl.HorizontalAlignment = HorizontalAlignment.Center;
                    partTagLbl.VerticalAlignment = VerticalAlignment.Center;
                    partTagLbl.Margin = new Thickness(5, 5, 5, 5);

                    // Inserting at Count - 1 puts the tag before the value row, keeping that row
                    // last so it still fills. Because the tag is docked bottom after the hint, it
                    // sits just above the hint line, and several tags stack upward.
                    DockPanel.SetDock(partTagLbl, Dock.Bottom);
                    if (popDP.Children.Count > 1)
                        popDP.Children.Insert(popDP.Children.Count - 1, partTagLbl);
                    else
                        popDP.Children.Add(partTagLbl);
                }
                else if (string.Compare(propMapping.PnIDPropertyName, "Size", true) == 0)
                {
                    var partSizeLbl = new TextBlock();
                    partSizeLbl.Text = propMapping.RevitBuiltInParamActualValue;
                    if (propMapping.PropertyMismatch)
                        partSizeLbl.Foreground = Brushes.Red;
                    else
                        partSizeLbl.Foreground = Brushes.Black;
                    partSizeLbl.FontFamily = new FontFamily("SegoeUI");
                    partSizeLbl.FontWeight = FontWeights.SemiBold;
                    partSizeLbl.FontSize = 10;
                    partSizeLbl.MaxWidth = 30;
                    partSizeLbl.HorizontalAlignment = HorizontalAlignment.Center;
                    partSizeLbl.VerticalAlignment = VerticalAlignment.Center;
                    partSizeLbl.Margin = new Thickness(5, 0, 5, 0);

                    // Worked order: with PnPClassName (mismatched, icon found) and then Size, the
                    // row is [icon, class] and the size goes to index 1, giving [icon, size,
                    // class]. With Size first it goes to index 0, then the icon is inserted at 0,
                    // again giving [icon, size, class]. Without an icon, the size is placed before
                    // the class value.
                    if (ObjectSP.Children.Count > 0 & bClassMapping)
                        ObjectSP.Children.Insert(1, partSizeLbl);
                    else
                        ObjectSP.Children.Insert(0, partSizeLbl);
                }
            }

            // Compose popup grid panel with above controls
            var gridPanel = new Grid();
            // The path is added first, so it draws behind the text panel that shares the same grid
            // cell.
            gridPanel.Children.Add(popupPath);
            gridPanel.Children.Add(popDP);
            // Apply popup
            _pop.Child = gridPanel;
            // Content is replaced on every enter, so the popup reflects the row under the mouse.
            _pop.IsOpen = true;
        }

        /// <summary>
        /// Mapping status border mouse leave event
        /// </summary>
        private void MappingStatusBorder_MouseLeave(object sender, MouseEventArgs e)
        {
            // Closes without discarding the popup; the same instance is reused on the next enter.
            _pop.IsOpen = false;
        }

        /// <summary>
        /// Extra info image mouse left button down event
        /// </summary>
        private void ExtraImage_MouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            var img = e.Source as Image;
            if (img == null)
                return;

            // Both the row and its Index go to the host app; the click is not marked handled and
            // keeps bubbling to parent elements.
            var part = img.DataContext as PartInfoViewModel;
            if (part != null)
            {
                // Show pipe parts in pipe properties to user
                ClientApp.HostApp.ShowAdditionalPartsOfPipePart(part, part.Index);
            }
        }

        /// <summary>
        /// Disconnect image mouse left button down event
        /// </summary>
        private void DisconnectMarker_MouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            var img = e.Source as Image;
            if (img == null)
                return;

            var part = img.DataContext as PartInfoViewModel;
            if (part != null)
            {
                // Show disconnected part ends to user
                ClientApp.HostApp.ShowEndsOfDisconnectedPart(part, part.Index);
            }

            // Marked handled even when the DataContext is not a part, so the click stops here and
            // does not bubble to enclosing elements.
            e.Handled = true;
        }

        /// <summary>
        /// Extra info image mouse enter event
        /// </summary>
        private void ExtraImage_MouseEnter(object sender, MouseEventArgs e)
        {
            var img = e.Source as Image;
            if (img == null)
                return;

            // The tooltip is set on hover, so it shows ExtraPartsInfo as it is at that moment.
            var part = img.DataContext as PartInfoViewModel;
            if (part != null)
            {
                // Show the extra parts info as tooltip
                img.ToolTip = part.ExtraPartsInfo;
            }
        }

        /// <summary>
        /// when the view is loaded this event handler will be called
        /// </summary>
        private void PartListViewLoaded(object sender, RoutedEventArgs e)
        {
            // A null DataContext returns before anything is reset.
            PartsListViewModel vm = (PartsListViewModel)DataContext;
            if(vm == null)
                return;
            vm.SelectedPart = null;
            Focus();
            // Replaces any earlier instance held in the static field.
            ThisControl = this;

            // Every load starts in PlacePart mode, overriding a mode chosen earlier from the
            // context menu.
            vm.ClickType = PartsListClickType.PlacePart;
        }
        private void Button_MapToExisting_Click(object sender, RoutedEventArgs e)
        {
            PartsListViewModel partsListViewModel = this.DataContext as PartsListViewModel;
            if (partsListViewModel == null)
                return;

            // Only the mode is recorded; these handlers do nothing else with the clicked item.
            partsListViewModel.ClickType = PartsListClickType.MapToExisting;
        }
        private void Button_ClearMapping_Click(object sender, RoutedEventArgs e)
        {
            PartsListViewModel partsListViewModel = this.DataContext as PartsListViewModel;
            if (partsListViewModel == null)
                return;
            partsListViewModel.ClickType = PartsListClickType.ClearMapping;
        }
        private void Button_IgnorePart_Click(object sender, RoutedEventArgs e)
        {
            PartsListViewModel partsListViewModel = this.DataContext as PartsListViewModel;
            if (partsListViewModel == null)
                return;
            partsListViewModel.ClickType = PartsListClickType.IgnorePart;
        }

        private void PartButton_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // The cast leaves null when the sender is not a Button.
            SelectedButton = sender as Button;
        }

        #endregion Methods
    }
}
