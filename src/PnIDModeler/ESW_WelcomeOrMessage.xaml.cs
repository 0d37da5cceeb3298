/*
 * User control whose handlers open the host help topic, launch a hyperlink's target through the
 * shell, and move the Next button as the main panel is resized.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

namespace PnIDModeler
{
    /// <summary>
    /// ESW_WelcomeOrMessage.xaml 的交互逻辑
    /// </summary>
    public partial class ESW_WelcomeOrMessage : UserControl
    {
        public ESW_WelcomeOrMessage()
        {
            InitializeComponent();
        }
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            ClientApp.HostApp.LaunchRevitHelp("HID_MEP_PNID_MODELER");
        }

        private void Hyperlink_Click_2(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception is ignored, including a null NavigateUri, a sender that is not a
                // Hyperlink, or a launch that fails.
                Process.Start(new ProcessStartInfo((sender as Hyperlink).NavigateUri.AbsoluteUri));
            }
            catch (Exception)
            {
            }
        }

        private void DockPanel_Main_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            DockPanel dock = sender as DockPanel;
            if (null == dock)
                return;
            // The bottom margin grows past 400 pixels of height: at 550 it is 150, and at 400 or
            // less it stays at 10.
            if (dock.ActualHeight > 400)
                Button_Next.Margin = new Thickness(10, 10, 10, dock.ActualHeight - 400);
            else
                Button_Next.Margin = new Thickness(10, 10, 10, 10);
        }
    }
}
