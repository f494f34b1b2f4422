/*
 * Tests the ExcelXmlWriter combinators and MessageWindow on their own, without the host. The
 * writer parts are F# functions from an XmlWriter to unit, made by invoking the curried module
 * values. They nest cells in a row, rows in a worksheet and the worksheet in a workbook. The
 * finished function is applied to a writer only at the end.
 */
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Linq;
using Cellz;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Xunit;

// The stand-in's open windows and the dialogs' standard input are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Spreadsheet.Tests
{
    public class WindowAndWriterTests
    {
        /// <summary>
        /// Builds one row writer: each text becomes a cell writer, SequenceWriter joins the F# list
        /// of them in order, and row wraps the sequence.
        /// </summary>
        private static FSharpFunc<XmlWriter, Unit> Row(params string[] texts)
        {
            return ExcelXmlWriter.row.Invoke(new ExcelXmlWriter.SequenceWriter(ListModule.OfSeq(texts.Select(text => ExcelXmlWriter.cell.Invoke(new ExcelXmlWriter.TextContentWriter(text))))));
        }

        [Fact]
        public void CombinatorsWriteAWorkbookWithASheetOfRowsAndCells()
        {
            StringBuilder text = new StringBuilder();
            // The writer must be disposed before the text is parsed, since disposing it flushes
            // the closing tags into the StringBuilder.
            using (XmlWriter writer = XmlWriter.Create(text))
            {
                FSharpFunc<XmlWriter, Unit> rows = new ExcelXmlWriter.SequenceWriter(ListModule.OfSeq(new[] { Row("a", "b"), Row("c") }));
                ExcelXmlWriter.workbook.Invoke(ExcelXmlWriter.worksheet.Invoke(rows)).Invoke(writer);
            }
            XNamespace ss = ExcelXmlWriter.ns;
            XElement root = XElement.Parse(text.ToString());
            Assert.Equal(ss + "Workbook", root.Name);
            // The ss prefix is declared on the root, with the same namespace the elements use.
            Assert.Equal(ExcelXmlWriter.ns, root.Attribute(XNamespace.Xmlns + "ss").Value);
            XElement sheet = Assert.Single(root.Elements());
            Assert.Equal(ss + "Worksheet", sheet.Name);
            // The single worksheet is expected to be named Sheet1.
            Assert.Equal("Sheet1", sheet.Attribute(ss + "Name").Value);
            Assert.Equal(new[] { new[] { "a", "b" }, new[] { "c" } }, sheet.Elements(ss + "Row").Select(row => row.Elements(ss + "Cell").Select(cell => cell.Value).ToArray()));
        }

        [Fact]
        public void MessageWindowShowsTheMessageAboveOkAndOkClosesIt()
        {
            // This class has no constructor that clears the list, and windows left from other
            // tests would break Assert.Single.
            ChildWindow.OpenWindows.Clear();
            MessageWindow.show("Disk full", "Error");
            ChildWindow window = Assert.Single(ChildWindow.OpenWindows);
            Assert.Equal("Error", window.Title);
            Panel panel = (Panel)window.Content;
            // The content is a panel with the message first and the OK button second.
            Assert.Equal("Disk full", Assert.IsType<TextBlock>(panel.Children[0]).Text);
            Button ok = Assert.IsType<Button>(panel.Children[1]);
            Assert.Equal("OK", ok.Content);
            ok.RaiseClick();
            Assert.True(window.DialogResult);
            Assert.Empty(ChildWindow.OpenWindows);
        }
    }
}
