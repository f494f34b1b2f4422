using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using UiBindings;

namespace Cellz
{
    /// <summary>
    /// The sheet's view: its rows in a grid of columns A to Z, Ctrl+S to save, Ctrl+O to load, and
    /// errors in the message window.
    /// </summary>
    public class View : UserControl
    {
        internal readonly Sheet sheet;

        public View()
        {
            DataGrid grid = new DataGrid();
            this.sheet = new Sheet(26, 100, new DataGridBindings.ErrorMessageForwarder(this));
            FSharpFunc<string, DataTemplate> loader = new DataGridBindings.DataTemplateLoader();
            for (int col = 0; col < 26; col++)
            {
                string index = col.ToString(CultureInfo.InvariantCulture);
                grid.Columns.Add(new DataGridTemplateColumn
                {
                    Header = colIndex.NewColIndex(col).ToString(),
                    CellTemplate = loader.Invoke(binding("TextBlock", index, "Value", "OneWay")),
                    CellEditingTemplate = loader.Invoke(binding("TextBox", index, "Text", "TwoWay"))
                });
            }
            grid.ItemsSource = this.sheet.Rows;
            // Each row's header is set as the grid loads it; Ctrl+S and Ctrl+O save and load.
            CommonExtensions.AddToObservable(RuntimeHelpers.CreateEvent<EventHandler<DataGridRowEventArgs>, DataGridRowEventArgs>(new DataGridBindings.LoadingRowAdder(grid), new DataGridBindings.LoadingRowRemover(grid), new DataGridBindings.RowEventHandlerFactory()), new DataGridBindings.RowHeaderUpdater());
            CommonExtensions.AddToObservable(RuntimeHelpers.CreateEvent<KeyEventHandler, KeyEventArgs>(new DataGridBindings.KeyUpAdder(grid), new DataGridBindings.KeyUpRemover(grid), new DataGridBindings.KeyEventHandlerFactory()), new DataGridBindings.SaveLoadKeyHandler(new Saver(this), new Loader(this)));
            this.Content = grid;
        }

        /// <summary>The markup of an element whose Text is bound to a member of the row's cell in
        /// that column, such as &lt;TextBlock Text='{Binding Cells[0].Value, Mode=OneWay}'/&gt;.</summary>
        private static string binding(string element, string index, string member, string mode)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> format
                = ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>, Unit, string, string, Tuple<string, string, string, string, string, string>>("<%s %s='{Binding %s[%s].%s, Mode=%s}'/>"));
            return new DataGridBindings.StringFunctionCurry6(format).Invoke(element).Invoke("Text").Invoke("Cells").Invoke(index).Invoke(member).Invoke(mode);
        }

        public void showError(string message)
        {
            MessageWindow.show(message, "Error");
        }

        /// <summary>Saves or loads the sheet through the file that a dialog picked; a failure, such
        /// as a file that is no workbook, goes to the message window.</summary>
        private void withFile(Func<Stream> open, Action<Stream> use)
        {
            try
            {
                using (Stream stream = open()) use(stream);
            }
            catch (Exception e)
            {
                this.showError(e.Message);
            }
        }

        /// <summary>Ctrl+S: writes the sheet to the file that the dialog picks.</summary>
        [Serializable]
        internal class Saver : FSharpFunc<Unit, Unit>
        {
            public View view;

            internal Saver(View view)
            {
                this.view = view;
            }

            public override Unit Invoke(Unit unitVar)
            {
                SaveFileDialog dialog = new SaveFileDialog();
                if (dialog.ShowDialog() == true) this.view.withFile(dialog.OpenFile, this.view.sheet.save);
                return null;
            }
        }

        /// <summary>Ctrl+O: reads the sheet from the file that the dialog picks.</summary>
        [Serializable]
        internal class Loader : FSharpFunc<Unit, Unit>
        {
            public View view;

            internal Loader(View view)
            {
                this.view = view;
            }

            public override Unit Invoke(Unit unitVar)
            {
                OpenFileDialog dialog = new OpenFileDialog();
                if (dialog.ShowDialog() == true) this.view.withFile(dialog.File.OpenRead, this.view.sheet.load);
                return null;
            }
        }
    }
}
