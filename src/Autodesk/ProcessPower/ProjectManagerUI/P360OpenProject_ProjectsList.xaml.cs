/*
 * Code-behind for the project list screen. Double-clicking a project runs the view model's
 * next-screen command and then replays a Next button click. The close button closes project
 * selection, and the hyperlink opens a fixed help topic.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using PnIDModeler;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// Interaction logic for P360OpenProject_ProjectsList.xaml
    /// </summary>
    public partial class P360OpenProject_ProjectsList : UserControl
    {
        public P360OpenProject_ProjectsList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The cast is direct, so a data context of another type throws here instead of being
        /// ignored.
        /// </summary>
        private void ListBox_PA360Projects_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ((P360OpenProject_ProjectsListViewModel)this.DataContext).NextScreenCommand.Execute(null);
            // Raising Click on Button_Next runs any Click handlers attached to it, with the list
            // box as the sender.
            Button_Next.RaiseEvent(new RoutedEventArgs(Button.ClickEvent, sender));
        }

        private void Button_Close_Click(object sender, RoutedEventArgs e)
        {
            if(ClientApp.ProjectSelectionViewModel!=null)
                ClientApp.ProjectSelectionViewModel.CloseAction();            
        }
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            ClientApp.HostApp.LaunchHelp("PLNT3D", new Guid("E83B95A6-B4AD-4A05-A115-AF4A73A39045"));
        }
    }
}
