// Plain stand-in for CefSharp.Wpf.ChromiumWebBrowser. It renders nothing: it reports itself
// initialized once loaded and shows the address it is asked to load as text; scripts and the
// objects registered for them have no page to reach.
using System;
using System.Windows;
using System.Windows.Controls;

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : ContentControl, IDisposable
    {
        public static readonly DependencyProperty IsBrowserInitializedProperty = DependencyProperty.Register(
            "IsBrowserInitialized", typeof(bool), typeof(ChromiumWebBrowser),
            new PropertyMetadata(false, (d, e) => ((ChromiumWebBrowser)d).IsBrowserInitializedChanged?.Invoke(d, e)));

        public ChromiumWebBrowser()
        {
            Loaded += (s, e) => IsBrowserInitialized = true;
        }

        public event DependencyPropertyChangedEventHandler IsBrowserInitializedChanged;

        public bool IsBrowserInitialized
        {
            get { return (bool)GetValue(IsBrowserInitializedProperty); }
            private set { SetValue(IsBrowserInitializedProperty, value); }
        }


        public void Load(string url)
        {
            Content = url;
        }

        public void RegisterJsObject(string name, object objectToBind)
        {
        }

        public void ExecuteScriptAsync(string script)
        {
        }

        public void Dispose()
        {
            IsBrowserInitialized = false;
        }
    }
}
