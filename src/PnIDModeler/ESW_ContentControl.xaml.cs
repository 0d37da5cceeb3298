/*
 * A user control with no code-behind logic; its constructor only builds the layout declared in its
 * XAML.
 */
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
        public ESW_ContentControl()
        {
            // Builds the XAML-declared element tree; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
