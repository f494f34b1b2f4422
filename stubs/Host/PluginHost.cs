// Stands in for the host: the Silverlight plug-in that creates the application, lays out its grid
// and passes on what the user types, clicks and presses. It does that part and no more, from lines
// of standard input, and prints what the sheet shows after each line.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Cellz;

namespace Host
{
    public class PluginHost
    {
        public PluginHost()
        {
            App app = new App();
            app.RaiseStartup();
            this.Grid = (DataGrid)((UserControl)app.RootVisual).Content;
            this.Rows = this.Grid.ItemsSource.Cast<object>().Select(this.Grid.RaiseLoadingRow).ToList();
        }

        public DataGrid Grid { get; }

        /// <summary>The grid's rows as LoadingRow left them.</summary>
        public List<DataGridRow> Rows { get; }

        /// <summary>
        /// "A1 some text" types the text into that cell, as the editing box's binding would;
        /// "OK" clicks the OK button of the open message window; "Ctrl+S" presses S on the grid with
        /// Control held (a dialog then reads the next line).
        /// </summary>
        public void Do(string line)
        {
            int space = line.IndexOf(' ');
            Cell cell = this.Find(space < 0 ? line : line.Substring(0, space));
            if (cell != null)
            {
                cell.Text = space < 0 ? "" : line.Substring(space + 1);
                return;
            }
            if (line == "OK" && ChildWindow.OpenWindows.Count > 0)
            {
                Panel panel = (Panel)ChildWindow.OpenWindows.Last().Content;
                panel.Children.OfType<Button>().First(button => "OK".Equals(button.Content)).RaiseClick();
                return;
            }
            string[] keys = line.Split('+');
            Key key;
            bool known = Enum.TryParse(keys.Last(), out key);
            ModifierKeys modifiers = ModifierKeys.None;
            foreach (string name in keys.Take(keys.Length - 1))
            {
                ModifierKeys modifier;
                known &= Enum.TryParse(name == "Ctrl" ? "Control" : name, out modifier);
                modifiers |= modifier;
            }
            if (!known)
            {
                Console.Error.WriteLine("Not a cell, OK or a key: " + line);
                return;
            }
            Keyboard.Modifiers = modifiers;
            this.Grid.RaiseKeyUp(key);
            Keyboard.Modifiers = ModifierKeys.None;
        }

        /// <summary>Every cell that shows something, as "A1: value", named by its column's and
        /// its row's headers, then each open message window as "[caption] message".</summary>
        public IEnumerable<string> Screen()
        {
            foreach (DataGridRow row in this.Rows)
            {
                Cell[] cells = ((Row)row.DataContext).Cells;
                for (int col = 0; col < cells.Length; col++)
                {
                    if (cells[col].Value != "") yield return this.Grid.Columns[col].Header + row.Header.ToString() + ": " + cells[col].Value;
                }
            }
            foreach (ChildWindow window in ChildWindow.OpenWindows)
            {
                yield return "[" + window.Title + "] " + ((Panel)window.Content).Children.OfType<TextBlock>().First().Text;
            }
        }

        private Cell Find(string name)
        {
            foreach (DataGridRow row in this.Rows)
            {
                for (int col = 0; col < this.Grid.Columns.Count; col++)
                {
                    if (this.Grid.Columns[col].Header + row.Header.ToString() == name) return ((Row)row.DataContext).Cells[col];
                }
            }
            return null;
        }

        public static void Main()
        {
            PluginHost host = new PluginHost();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                host.Do(line);
                foreach (string shown in host.Screen()) Console.WriteLine(shown);
                Console.WriteLine();
            }
        }
    }
}
