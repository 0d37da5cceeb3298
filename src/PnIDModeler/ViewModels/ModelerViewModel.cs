using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using Autodesk.ProcessPower.P360.Data;
using PnIDModeler.Models;

namespace PnIDModeler.ViewModels
{
    /// <summary>
    /// The add-in pane's pages: drawing selection (Pages[0]) and the viewer panel (Pages[1]) for
    /// an open project, the welcome page and the project sync page before one is open. Pages move
    /// on the pseudo-property names the pages and panels raise.
    /// </summary>
    public class ModelerViewModel : INotifyPropertyChanged
    {
        private readonly ObservableCollection<ModelingViewModel> _Pages = new ObservableCollection<ModelingViewModel>();
        private readonly DrawingSelectionViewModel _DrawingSelectionViewModel = new DrawingSelectionViewModel();
        private readonly ViewerPanelViewModel _ViewerPanelViewModel = new ViewerPanelViewModel();
        private readonly WelcomeOrMessageViewModel _WelcomeOrMessageViewModel = new WelcomeOrMessageViewModel();
        private readonly PnIdProjectSyncViewModel _PnIdProjectSyncViewModel = new PnIdProjectSyncViewModel();
        private ModelingViewModel _CurrentPage;

        public ModelerViewModel()
        {
            _Pages.Add(_DrawingSelectionViewModel);
            _Pages.Add(_ViewerPanelViewModel);
            _Pages.Add(_WelcomeOrMessageViewModel);
            _Pages.Add(_PnIdProjectSyncViewModel);
            _DrawingSelectionViewModel.PropertyChanged += DrawingSelectionViewModel_PropertyChanged;
            _ViewerPanelViewModel.PropertyChanged += ViewerPanelViewModel_PropertyChanged;
            // The panels' home request goes through the viewer, which resets its panel first.
            foreach (ModelingViewModel panel in _ViewerPanelViewModel.Panels)
                panel.PropertyChanged += Panel_PropertyChanged;
            CurrentPage = _WelcomeOrMessageViewModel;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<ModelingViewModel> Pages
        {
            get { return _Pages; }
        }

        public ModelingViewModel CurrentPage
        {
            get { return _CurrentPage; }
            set
            {
                _CurrentPage = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CurrentPage"));
            }
        }

        /// <summary>
        /// Makes the project the open one: the sync page shows while its drawings and their lines
        /// load, then the drawing selection page.
        /// </summary>
        public void SyncProject(ProjectInfo project)
        {
            var context = PnIdModelerContext.createPnIdModelerContext(project);
            _PnIdProjectSyncViewModel.SyncProgress = 0;
            CurrentPage = _PnIdProjectSyncViewModel;
            context.loadDrawingInfoList();
            var drawings = context.DrawingInfoList;
            for (int i = 0; i < drawings.Count; i++)
            {
                context.getLineInfoList(PnIDKey.NewDrawingIdKey(drawings[i].DrawingId, context));
                _PnIdProjectSyncViewModel.SyncProgress = (i + 1) * 100 / (drawings.Count + 1);
            }
            context.loadSubstitutionPalettes(Path.Combine(Path.GetTempPath(), "PnIDModeler", project.Id));
            _PnIdProjectSyncViewModel.SyncProgress = 100;
            _DrawingSelectionViewModel.LineCollection = null;
            _DrawingSelectionViewModel.DrawingCollection = null;
            _DrawingSelectionViewModel.RaisePropertyChanged("DrawingsList");
            CurrentPage = _DrawingSelectionViewModel;
        }

        private void DrawingSelectionViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "MoveToNextScreen")
            {
                _ViewerPanelViewModel.SetCurrentPanelByIndex(0);
                CurrentPage = _ViewerPanelViewModel;
            }
        }

        private void ViewerPanelViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "MoveToHomeScreen")
                CurrentPage = _DrawingSelectionViewModel;
            else if (e.PropertyName == "DisplayedDrawing" && _ViewerPanelViewModel.DisplayedDrawing != null)
                ShowDrawing(_ViewerPanelViewModel.DisplayedDrawing);
        }

        /// <summary>
        /// The line list (rebuilt from the displayed drawing) and the viewer page follow the
        /// displayed drawing.
        /// </summary>
        private void ShowDrawing(DrawingInfoViewModel drawing)
        {
            ((LineSelectionViewModel)_ViewerPanelViewModel.Panels[0]).LineCollection = null;
            if (drawing.ViewerURN != _ViewerPanelViewModel.JavaScriptInteractor.NewUrn)
                _ViewerPanelViewModel.JavaScriptInteractor.changeDrawing(drawing.ViewerURN, string.Empty);
        }

        private void Panel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "MoveToHomeScreen")
                _ViewerPanelViewModel.MoveToHomeScreen(null);
        }
    }
}
