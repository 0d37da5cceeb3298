// Plain stand-in for CefSharp.Wpf.ChromiumWebBrowser. It renders nothing: it reports itself
// initialized once loaded, keeps the address it is asked to load and the objects registered for
// scripts, and records the scripts it is asked to run.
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

        public string Address { get; private set; }

        public Dictionary<string, object> JsObjects { get; } = new Dictionary<string, object>();

        public List<string> Scripts { get; } = new List<string>();

        public void Load(string url)
        {
            Address = url;
            Content = url;
        }

        public void RegisterJsObject(string name, object objectToBind)
        {
            JsObjects[name] = objectToBind;
        }

        public void ExecuteScriptAsync(string script)
        {
            Scripts.Add(script);
        }

        public void Dispose()
        {
            IsBrowserInitialized = false;
        }
    }
}
