using System;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Xml.Linq;
using Cellz;
using Host;
using Xunit;

namespace Spreadsheet.Tests
{
    /// <summary>The program as the host example starts and drives it.</summary>
    public class ViewTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets a folder of its own.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory("sheet").FullName;

        public ViewTests()
        {
            ChildWindow.OpenWindows.Clear();
        }

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        /// <summary>Feeds the lines to the host as its standard input, where dialogs read too.</summary>
        internal static PluginHost Run(PluginHost host, params string[] lines)
        {
            // The host and the dialogs share this one reader. When a dialog's ReadLine takes the
            // next line, the loop never passes that path on to host.Do.
            Console.SetIn(new StringReader(string.Join("\n", lines)));
            string line;
            while ((line = Console.ReadLine()) != null) host.Do(line);
            return host;
        }

        [Fact]
        public void RowHeadersReadOneTwoThree()
        {
            // Row headers are one-based text, although the rows themselves are indexed from zero.
            Assert.Equal(new[] { "1", "2", "3" }, new PluginHost().Rows.Take(3).Select(row => row.Header.ToString()));
        }

        [Fact]
        public void CtrlSSavesAndCtrlOLoadsTheCellsIntoAFreshView()
        {
            string path = Path.Combine(this.folder, "sheet.xml");
            PluginHost saved = Run(new PluginHost(), "A1 12", "B2 hello world", "C3 =A1*2", "Ctrl+S", path);
            // D4 is typed before loading and must be gone afterwards, so Ctrl+O is expected to
            // replace the cells rather than merge with them.
            PluginHost loaded = Run(new PluginHost(), "D4 gone", "Ctrl+O", path);
            Assert.Equal(new[] { "A1: 12", "B2: hello world", "C3: 24" }, loaded.Screen());
            Assert.Equal(saved.Screen(), loaded.Screen());
            // The cell keeps its formula text while the screen shows the value 24. Rows[2] is row
            // 3 and Cells[2] is column C.
            Assert.Equal("=A1*2", ((Row)loaded.Rows[2].DataContext).Cells[2].Text);
            XNamespace ss = ExcelXmlWriter.ns;
            // Only the three rows that hold cells are expected as Row elements.
            Assert.Equal(3, XElement.Load(path).Element(ss + "Worksheet").Element(ss + "Table").Elements(ss + "Row").Count());
        }

        [Fact]
        public void CtrlOPutsTheCellsAfterAnExcelGapAtTheirIndex()
        {
            string path = Path.Combine(this.folder, "excel.xml");
            // Excel skips empty cells and rows with a one-based ss:Index. A cell without it
            // follows the one before, so D1 lands after C1 at index 3, and A4 lands after row 3.
            File.WriteAllText(path, "<Workbook xmlns='urn:schemas-microsoft-com:office:spreadsheet' xmlns:ss='urn:schemas-microsoft-com:office:spreadsheet'><Worksheet ss:Name='Sheet1'><Table>"
                + "<Row><Cell><Data ss:Type='Number'>1</Data></Cell><Cell ss:Index='3'><Data ss:Type='String'>C1</Data></Cell><Cell><Data ss:Type='String'>D1</Data></Cell></Row>"
                + "<Row ss:Index='3'><Cell ss:Index='2'><Data ss:Type='String'>B3</Data></Cell></Row><Row><Cell><Data ss:Type='String'>A4</Data></Cell></Row></Table></Worksheet></Workbook>");
            PluginHost host = Run(new PluginHost(), "Ctrl+O", path);
            Assert.Equal(new[] { "A1: 1", "C1: C1", "D1: D1", "B3: B3", "A4: A4" }, host.Screen());
        }

        [Fact]
        public void CtrlShiftSAndACancelledDialogSaveNothing()
        {
            string path = Path.Combine(this.folder, "sheet.xml");
            // Ctrl+Shift+S is expected to save nothing, even with a path after it. The empty line
            // then cancels the Ctrl+S dialog, because ShowDialog returns false for an empty line.
            Run(new PluginHost(), "A1 12", "Ctrl+Shift+S", path, "Ctrl+S", "");
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void AFileThatIsNoWorkbookShowsAnErrorAndKeepsTheCells()
        {
            string text = Path.Combine(this.folder, "text.xml"), other = Path.Combine(this.folder, "other.xml");
            File.WriteAllText(text, "not a workbook");
            File.WriteAllText(other, "<Workbook/>");
            PluginHost host = Run(new PluginHost(), "A1 keep", "Ctrl+O", text, "Ctrl+O", other);
            Assert.Equal("A1: keep", host.Screen().First());
            // Plain text and a Workbook with no Worksheet each give one error window, and A1 is
            // kept.
            Assert.Equal(2, host.Screen().Count(line => line.StartsWith("[Error] ")));
            // Two OK lines close both windows, which leaves only the cell line.
            Run(host, "OK", "OK");
            Assert.Equal(new[] { "A1: keep" }, host.Screen());
        }
    }
}
