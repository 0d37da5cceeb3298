#region namespace
#endregion

namespace PnIDModeler
{
    using System.Windows;
    using System.Windows.Controls;
    using ViewModels;
    using UIFramework;

    /// <summary>
    /// Implement content control screen.
    /// </summary>
    public partial class ESW_ContentControl : UserControl
    {
        /// <summary>
        /// Shows the modeler's current page; the XAML's data templates pick each page's view.
        /// </summary>
        public ESW_ContentControl()
        {
            InitializeComponent();
            DataContext = ClientApp.ModelerViewModel;
        }
    }
}
