using System.ComponentModel;
using System.Windows.Input;
using Autodesk.ProcessPower.P360.Data;
using PnIDModeler.Models;

namespace PnIDModeler.ViewModels
{
    /// <summary>
    /// Base of the modeler's pages and panels. A page asks to move by raising the pseudo-property
    /// names "MoveToNextScreen", "MoveToHomeScreen" and "MoveToLinesScreen"; the selection lives in
    /// the shared PnIdModelerContext.
    /// </summary>
    public abstract class ModelingViewModel : INotifyPropertyChanged
    {
        private ICommand _NextScreenCommand;
        private ICommand _HomeScreenCommand;
        private ICommand _LinesScreenCommand;

        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ICommand NextScreenCommand
        {
            get { return _NextScreenCommand ?? (_NextScreenCommand = new RelayCommand(MoveToNextScreen)); }
        }

        public ICommand HomeScreenCommand
        {
            get { return _HomeScreenCommand ?? (_HomeScreenCommand = new RelayCommand(MoveToHomeScreen)); }
        }

        public ICommand LinesScreenCommand
        {
            get { return _LinesScreenCommand ?? (_LinesScreenCommand = new RelayCommand(MoveToLinesScreen)); }
        }

        /// <summary>
        /// The open project; null while none is open.
        /// </summary>
        public ProjectInfo SelectedProject
        {
            get { return PnIdModelerContext.getPnIdModelerContext()?.SelectedProject; }
        }

        public DrawingInfoViewModel SelectedDrawing
        {
            get { return PnIdModelerContext.getPnIdModelerContext()?.SelectedDrawing; }
            set
            {
                var context = PnIdModelerContext.getPnIdModelerContext();
                if (context == null)
                    return;
                context.SelectedDrawing = value;
                RaisePropertyChanged("SelectedDrawing");
            }
        }

        public abstract void MoveToNextScreen(object obj);

        public abstract void MoveToHomeScreen(object obj);

        public abstract void MoveToLinesScreen(object obj);

        /// <summary>
        /// Re-reads what the host may have changed, such as part statuses.
        /// </summary>
        public abstract void InvalidateView();
    }
}
