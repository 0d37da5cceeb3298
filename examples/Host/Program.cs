// The example host: starts the add-in and shows its pane in a window.
using System;
using System.Windows;
using PnIDModeler;

namespace Host
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            ClientApp.Start(new ExampleHostApp());
            var window = new Window { Title = "P&ID Modeler - example host", Width = 420, Height = 720, Content = new ESW_ContentControl() };
            new Application().Run(window);
        }
    }
}
