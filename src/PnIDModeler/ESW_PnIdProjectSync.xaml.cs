/*
 * User control whose only behavior is opening the host help topic "HID_MEP_PNID_MODELER" when its
 * hyperlink is clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace PnIDModeler
{
    /// <summary>
    /// ESW_PnIdProjectSync.xaml 的交互逻辑
    /// </summary>
    public partial class ESW_PnIdProjectSync : UserControl
    {
        public ESW_PnIdProjectSync()
        {
            InitializeComponent();
        }
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            ClientApp.HostApp.LaunchRevitHelp("HID_MEP_PNID_MODELER");
        }
    }
}
