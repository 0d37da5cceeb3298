/*
 * Code-behind for a placeholder user control whose constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// Interaction logic for P360OpenProject_Filler.xaml
    /// </summary>
    public partial class P360OpenProject_Filler : UserControl
    {
        public P360OpenProject_Filler()
        {
            InitializeComponent();
        }
    }
}
