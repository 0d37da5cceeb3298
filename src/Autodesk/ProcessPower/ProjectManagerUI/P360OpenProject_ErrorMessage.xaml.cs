/*
 * Code-behind for the error screen of the cloud project opening flow. The Learn More button reads
 * the error type from its data context view model and picks an action: a missing permission opens
 * a web page in the default browser, a missing entitlement calls the project selection's close
 * action, and every other type opens the product help topic that the warning link also opens.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using PnIDModeler.Resources;

using PnIDModeler;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// Interaction logic for P360OpenProject_ErrorMessage.xaml
    /// </summary>
    public partial class P360OpenProject_ErrorMessage : UserControl
    {
        public P360OpenProject_ErrorMessage()
        {
            InitializeComponent();
        }

        private void Button_LearnMore_Click(object sender, RoutedEventArgs e)
        {
            P360OpenProject_ErrorMessageViewModel errorVm = this.DataContext as P360OpenProject_ErrorMessageViewModel;
            if (errorVm != null)
            {
                // Failures while launching the browser, closing or opening help are swallowed, so
                // the click then has no visible effect.
                try
                {
                    if (errorVm.ErrType == P360OpenProject_ErrorMessageViewModel.ErrorType.NoPermission)
                        Process.Start("https://team.bim360.com/");
                    else if (errorVm.ErrType == P360OpenProject_ErrorMessageViewModel.ErrorType.NoEntitlement)
                    {
                        ClientApp.ProjectSelectionViewModel.CloseAction();
                    }
                    else
                        ClientApp.HostApp.LaunchRevitHelp("HID_MEP_PNID_MODELER");
                }
                catch { }
            }
        }

        private void C4RWarning_Click(object sender, RoutedEventArgs e)
        {
            ClientApp.HostApp.LaunchRevitHelp("HID_MEP_PNID_MODELER");
        }
    }
}
