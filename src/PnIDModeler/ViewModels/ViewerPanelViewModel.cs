/*
 * Hosts the viewer side panel, which switches between two child view models: line selection at
 * index 0 and the parts list at index 1. The children are not navigated directly. This class
 * listens to their PropertyChanged events and treats certain property names as navigation
 * requests. It copies the selected line into the parts list and steers the viewer through one
 * shared JavaScriptInteractionObj. The constructor's order matters because that bridge is created
 * on first access around the parts list view model.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


namespace PnIDModeler.ViewModels
{
    public class ViewerPanelViewModel : ModelingViewModel
    {
        private LineSelectionViewModel _LineSelectionViewModel;
        private PartsListViewModel _PartsListViewModel;

        /// <summary>
        /// Created on first read of JavaScriptInteractor and shared with the parts list, so both
        /// use the same viewer bridge.
        /// </summary>
        private JavaScriptInteractionObj _JavaScriptInteractionObj;

        private readonly ObservableCollection<ModelingViewModel> _Panels;


        private ModelingViewModel _CurrentPanel;

        private DrawingInfoViewModel _DisplayedDrawing;

        #region " Methodes "

        public override void MoveToNextScreen(object obj)
        {
                    
        }

        /// <summary>
        /// With more than one panel, leaving the parts list clears its branch selection before the
        /// line selection panel is shown. The notification is raised even when nothing changed.
        /// </summary>
        public override void MoveToHomeScreen(object obj)
        {
            if (Panels != null)
            {
                if (Panels.Count > 1)
                {
                    if (this.CurrentPanel is PartsListViewModel)
                    {
                        ((PartsListViewModel)this.CurrentPanel).SelectedBranchID = null;
                    }
                    this.CurrentPanel = Panels[0];
                }
            }
            RaisePropertyChanged("MoveToHomeScreen");
        }

        public override void MoveToLinesScreen(object obj)
        {
        }

        public override void InvalidateView()
        {
            if (CurrentPanel != null)
                CurrentPanel.InvalidateView();
        }
        #endregion        

        #region " Properties "

        #region " Commands "
        #endregion

        public JavaScriptInteractionObj JavaScriptInteractor
        {
            get
            {
                if (_JavaScriptInteractionObj == null)
                {
                    _JavaScriptInteractionObj = new JavaScriptInteractionObj(_PartsListViewModel);
                }
                return _JavaScriptInteractionObj;
            }
        }

        public ObservableCollection<ModelingViewModel> Panels
        {
            get { return _Panels; }
        }

        public ModelingViewModel CurrentPanel
        {
            get { return _CurrentPanel; }
            set
            {
                _CurrentPanel = value;
                RaisePropertyChanged("CurrentPanel");
            }
        }


        /// <summary>
        /// Out-of-range indexes are ignored; with two panels, index 2 or -1 changes nothing. After
        /// switching, the base SelectedDrawing, if set, becomes the displayed drawing.
        /// </summary>
        public void SetCurrentPanelByIndex(int index)
        {

            if ((index < 0) || (index >= _Panels.Count))
                return;

            CurrentPanel = _Panels[index];
            if (SelectedDrawing != null)
            {
                DisplayedDrawing = SelectedDrawing;
            }
        }


        public DrawingInfoViewModel DisplayedDrawing
        {
            get { return _DisplayedDrawing; }
            set
            {
                _DisplayedDrawing = value;
                RaisePropertyChanged("DisplayedDrawing");
            }
        }
        #endregion

        /// <summary>
        /// _PartsListViewModel must be assigned before JavaScriptInteractor is first read, since
        /// the getter builds the bridge from that field. Reading it earlier would wrap null. The
        /// order in which panels are added fixes the indexes used by the event handlers.
        /// </summary>
        public ViewerPanelViewModel()
        {
            _Panels = new ObservableCollection<ModelingViewModel>();
            _LineSelectionViewModel = new LineSelectionViewModel();
            _LineSelectionViewModel.PropertyChanged += LineSelectionViewModel_PropertyChanged;
            Panels.Add(_LineSelectionViewModel);
         
            _PartsListViewModel = new PartsListViewModel();
            _PartsListViewModel.PropertyChanged += PartsListViewModel_PropertyChanged;
            _PartsListViewModel.JavaScriptInteractor = this.JavaScriptInteractor;
            Panels.Add(_PartsListViewModel);
            CurrentPanel = Panels[0];
        }

        /// <summary>
        /// Property names are compared case-insensitively. MoveToNextScreen copies the chosen line
        /// into the parts list, zooms the viewer to that line's group handles and shows the parts
        /// list; a plain SelectedLine change does only the first two steps. The line is copied
        /// first so the handle list is read after the context holds the new line. Any exception is
        /// caught and discarded, so later steps are skipped without reporting.
        /// </summary>
        private void LineSelectionViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try{
                if (string.Compare(e.PropertyName, "MoveToNextScreen", true) == 0)
                {
                    _PartsListViewModel.SelectedLine = _LineSelectionViewModel.SelectedLine;
                    JavaScriptInteractor.zoomToNode(_PartsListViewModel.getLineGroupHandlers());
                    //viewer zoomTo line group node
                    CurrentPanel = Panels[1];
                }
                else if (string.Compare(e.PropertyName, "SelectedLine", true) == 0)
                {
                    _PartsListViewModel.SelectedLine = _LineSelectionViewModel.SelectedLine;
                    JavaScriptInteractor.zoomToNode(_PartsListViewModel.getLineGroupHandlers());
                }
            }catch{}
        }

        /// <summary>
        /// A MoveToLinesScreen notification from the parts list returns to the line selection
        /// panel; other property names are ignored, and exceptions are discarded.
        /// </summary>
        private void PartsListViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try{
                if (string.Compare(e.PropertyName, "MoveToLinesScreen", true) == 0)
                {
                    CurrentPanel = Panels[0];
                }
            }catch{}


        }
    }
}
