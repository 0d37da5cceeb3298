// Plain stand-in for CefSharp.Wpf.ChromiumWebBrowser. It renders nothing: it reports itself
// initialized once loaded, shows the address it is asked to load as text, and keeps the objects
// registered for scripts and the scripts it is asked to run.
using System;
using System.Collections.Generic;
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

        private readonly Dictionary<string, object> _jsObjects = new Dictionary<string, object>();
        private readonly List<string> _scripts = new List<string>();

        public void Load(string url)
        {
            Content = url;
        }

        public void RegisterJsObject(string name, object objectToBind)
        {
            _jsObjects[name] = objectToBind;
        }

        public void ExecuteScriptAsync(string script)
        {
            _scripts.Add(script);
        }

        public void Dispose()
        {
            IsBrowserInitialized = false;
        }
    }
}
