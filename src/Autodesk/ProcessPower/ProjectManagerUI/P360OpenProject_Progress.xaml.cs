/*
 * Code-behind for the progress screen; the constructor only loads the XAML and holds no other
 * logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// Interaction logic for P360OpenProject_Progress.xaml
    /// </summary>
    public partial class P360OpenProject_Progress : UserControl
    {
        public P360OpenProject_Progress()
        {
            InitializeComponent();
        }
    }
}
