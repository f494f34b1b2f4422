// Stands in for Silverlight (System.Windows): only the types and members that the project calls.
// Properties hold their values, events are plain .NET events and nothing is drawn; the Raise
// methods do what the browser plug-in does when the application starts.
using System;

namespace System.Windows
{
    public class UIElement
    {
    }

    public class FrameworkElement : UIElement
    {
        public object DataContext { get; set; }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    /// <summary>A template as XamlReader.Load read it; Text is the markup it was read from.</summary>
    public class DataTemplate
    {
        public string Text { get; internal set; }
    }

    public class StartupEventArgs : EventArgs
    {
    }

    public delegate void StartupEventHandler(object sender, StartupEventArgs e);

    public class Application
    {
        public event StartupEventHandler Startup;

        public UIElement RootVisual { get; set; }

        /// <summary>The plug-in's part: raises Startup once the application object exists.</summary>
        public void RaiseStartup()
        {
            Startup?.Invoke(this, new StartupEventArgs());
        }
    }
}
