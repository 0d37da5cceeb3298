using System.Windows;
using PnIDModeler;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// The open-project dialog: shows the dialog view model's current page, and starts opening
    /// as soon as it is shown.
    /// </summary>
    public partial class P360OpenProjectDialog : Window
    {
        public P360OpenProjectDialog()
        {
            InitializeComponent();
            var viewModel = new P360OpenProjectDialogViewModel();
            viewModel.CloseAction = Close;
            ClientApp.ProjectSelectionViewModel = viewModel;
            DataContext = viewModel;
            Loaded += (sender, e) => viewModel.StartOpenProjectProcess();
        }
    }
}
