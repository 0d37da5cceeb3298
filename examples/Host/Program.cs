// The example host: starts the add-in on its running UI thread and shows its pane in a window,
// with the way in to the add-in's part-type mapping dialog.
using System;
using System.Windows;
using System.Windows.Controls;
using PnIDModeler;

namespace Host
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            var application = new Application();
            application.Startup += (sender, e) =>
            {
                ClientApp.Start(new ExampleHostApp());
                var mapping = new Button { Content = "Part type mapping..." };
                mapping.Click += (button, args) => new ImportExportPartTypeMappingDialog().ShowDialog();
                DockPanel.SetDock(mapping, Dock.Top);
                var pane = new DockPanel();
                pane.Children.Add(mapping);
                pane.Children.Add(new ESW_ContentControl());
                new Window { Title = "P&ID Modeler - example host", Width = 420, Height = 720, Content = pane }.Show();
            };
            application.Run();
        }
    }
}
