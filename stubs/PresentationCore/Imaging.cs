// Plain stand-in for WPF's image types (PresentationCore) where WPF does not run: types only, no
// decoding or drawing.
namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource
    {
    }

    public class BitmapImage : BitmapSource
    {
    }
}
