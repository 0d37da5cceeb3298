using System.ComponentModel;
using System.Windows.Input;
using PnIDModeler.ViewModels;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// Base of the open-project dialog's pages. A page tells the dialog to move on or to show help
    /// by raising the pseudo-property names "MoveToNextScreen" and "HelpInvoked".
    /// </summary>
    public abstract class P360OpenProjectViewModel : INotifyPropertyChanged
    {
        private ICommand _NextScreenCommand;

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand NextScreenCommand
        {
            get { return _NextScreenCommand ?? (_NextScreenCommand = new RelayCommand(MoveToNextScreen)); }
        }

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public abstract void MoveToNextScreen(object obj);

        public abstract void HelpInvoked(object obj);
    }
}
