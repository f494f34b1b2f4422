// Stands in for Silverlight (System.Windows.Controls): only the types and members that the project
// calls. Properties hold their values, events are plain .NET events and nothing is drawn; the Raise
// methods do what a user's click or key press, or the grid's layout, would do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Input;

namespace System.Windows.Controls
{
    public enum Orientation
    {
        Vertical,
        Horizontal
    }

    public class UIElementCollection : Collection<UIElement>
    {
    }

    public class Panel : FrameworkElement
    {
        public UIElementCollection Children { get; } = new UIElementCollection();
    }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class ContentControl : FrameworkElement
    {
        public object Content { get; set; }
    }

    public class UserControl : FrameworkElement
    {
        public UIElement Content { get; set; }
    }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;

        /// <summary>A user's click on the button.</summary>
        public void RaiseClick()
        {
            Click?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class ChildWindow : ContentControl
    {
        private bool? dialogResult;

        /// <summary>The windows shown and not yet closed, oldest first, where the host finds them.</summary>
        public static List<ChildWindow> OpenWindows { get; } = new List<ChildWindow>();

        public object Title { get; set; }

        public bool HasCloseButton { get; set; } = true;

        /// <summary>Setting a result closes the window.</summary>
        public bool? DialogResult
        {
            get { return dialogResult; }
            set
            {
                dialogResult = value;
                OpenWindows.Remove(this);
            }
        }

        public void Show()
        {
            OpenWindows.Add(this);
        }
    }

    public class DataGridColumn
    {
        public object Header { get; set; }
    }

    public class DataGridTemplateColumn : DataGridColumn
    {
        public DataTemplate CellTemplate { get; set; }

        public DataTemplate CellEditingTemplate { get; set; }
    }

    public class DataGridRow : FrameworkElement
    {
        public object Header { get; set; }
    }

    public class DataGridRowEventArgs : EventArgs
    {
        public DataGridRowEventArgs(DataGridRow row)
        {
            Row = row;
        }

        public DataGridRow Row { get; }
    }

    public class DataGrid : FrameworkElement
    {
        public event KeyEventHandler KeyUp;

        public event EventHandler<DataGridRowEventArgs> LoadingRow;

        public ObservableCollection<DataGridColumn> Columns { get; } = new ObservableCollection<DataGridColumn>();

        public IEnumerable ItemsSource { get; set; }

        /// <summary>The layout's part: makes the row that shows item and raises LoadingRow for it.</summary>
        public DataGridRow RaiseLoadingRow(object item)
        {
            DataGridRow row = new DataGridRow { DataContext = item };
            LoadingRow?.Invoke(this, new DataGridRowEventArgs(row));
            return row;
        }

        /// <summary>A user's key press on the grid, with Keyboard.Modifiers held.</summary>
        public void RaiseKeyUp(Key key)
        {
            KeyUp?.Invoke(this, new KeyEventArgs(key));
        }
    }

    /// <summary>The user's choice of a file: ShowDialog reads its path as one line of standard
    /// input, and an empty line, or none, cancels.</summary>
    public abstract class FileDialog
    {
        protected string path;

        public bool? ShowDialog()
        {
            path = Console.ReadLine();
            return !string.IsNullOrEmpty(path);
        }
    }

    public class SaveFileDialog : FileDialog
    {
        public Stream OpenFile()
        {
            return new FileStream(path, FileMode.Create);
        }
    }

    public class OpenFileDialog : FileDialog
    {
        public FileInfo File
        {
            get { return new FileInfo(path); }
        }
    }
}
