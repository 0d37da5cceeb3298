// Plain stand-in for WPF's Visibility (PresentationCore) where WPF does not run, with WPF's values.
namespace System.Windows
{
    public enum Visibility
    {
        Visible = 0,
        Hidden = 1,
        Collapsed = 2,
    }
}
