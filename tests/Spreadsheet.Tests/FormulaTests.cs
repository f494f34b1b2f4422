using System.Linq;
using System.Windows.Controls;
using Host;
using Xunit;

namespace Spreadsheet.Tests
{
    public class FormulaTests
    {
        public FormulaTests()
        {
            ChildWindow.OpenWindows.Clear();
        }

        [Fact]
        public void ArithmeticFollowsPrecedenceLeftToRightAndParentheses()
        {
            // A2 traces as (1+2)*3 = 9, then 8/2/2 = 2 taken left to right, so 9-2 = 7. A4 typed
            // as 007 is expected to show as the number 7.
            PluginHost host = ViewTests.Run(new PluginHost(), "A1 =1+2*3", "A2 =(1+2)*3-8/2/2", "A3 = 2.5 * 2", "A4 007");
            Assert.Equal(new[] { "A1: 7", "A2: 7", "A3: 5", "A4: 7" }, host.Screen());
        }

        [Fact]
        public void ASumFollowsTheCellsItRefersTo()
        {
            PluginHost host = ViewTests.Run(new PluginHost(), "A1 2", "A2 3", "A3 =SUM(A1:A2)*2", "B1 =a3/4");
            Assert.Contains("A3: 10", host.Screen());
            Assert.Contains("B1: 2.5", host.Screen());
            // Retyping A1 as 4 expects A3 = (4+3)*2 = 14 and B1 = 14/4 = 3.5, so dependents are
            // recomputed. The lowercase a3 in B1 is accepted too.
            ViewTests.Run(host, "A1 4");
            Assert.Contains("A3: 14", host.Screen());
            Assert.Contains("B1: 3.5", host.Screen());
        }

        [Fact]
        public void AFormulaThatCannotBeParsedShowsErrAndOpensTheErrorWindow()
        {
            PluginHost host = ViewTests.Run(new PluginHost(), "C1 =1+");
            Assert.Equal("C1: #ERR", host.Screen().First());
            // The error window is expected as the last screen line, after the cells, and the typed
            // line OK then closes it.
            Assert.StartsWith("[Error] ", host.Screen().Last());
            ViewTests.Run(host, "OK");
            Assert.Empty(ChildWindow.OpenWindows);
        }

        [Fact]
        public void SelfReferenceCyclesArithmeticOnTextAndDivisionByZeroShowErr()
        {
            // The expected cells come row by row, row 1 from A to E before row 2. Lines starting
            // with "[" are windows and are filtered out here.
            PluginHost host = ViewTests.Run(new PluginHost(), "A1 =A1", "B1 =B2", "B2 =B1+1", "C1 text", "C2 =C1*2", "D1 =SUM(C1:C2)", "E1 =1/(2-2)", "E2 =0/0");
            Assert.Equal(new[] { "A1: #ERR", "B1: #ERR", "C1: text", "D1: #ERR", "E1: #ERR", "B2: #ERR", "C2: #ERR", "E2: #ERR" }, host.Screen().Where(line => !line.StartsWith("[")));
            // B1 was fine when it was typed, so six faults were reported.
            Assert.Equal(6, ChildWindow.OpenWindows.Count);
        }
    }
}
